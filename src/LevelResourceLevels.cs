// Written by LevelManager.Publish(Full), do not edit: the published levels, entry N is
// resource level N; null where the build holds no level.
public partial class LevelResource
{
	public static string[] levels = {
		// 1: level1.txt
		"comment|The engine turns the jack through one transmission group until it pops.\n" +
		"item|Engine1|set|transform.position|-3:0:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|-1|set|item.transmissionDirection|1|set|item.transmissionGroup|1|set|item.magStrength|1\n" +
		"item|Jack1|set|transform.position|3:0:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.transmissionDirection|1|set|item.transmissionGroup|1|set|item.magStrength|1",
		// 2: level2.txt
		"comment|A linked pair of fixed wheels, two free wheels and two bars.\n" +
		"item|FixedWheel2|set|transform.position|-4:2:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.transmissionGroup|a|set|item.magStrength|1\n" +
		"item|FixedWheel1|set|transform.position|-1:2:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.transmissionDirection|-1|set|item.transmissionGroup|a|set|item.magStrength|1\n" +
		"item|Wheel1|set|transform.position|2:4:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.magStrength|1\n" +
		"item|Wheel2|set|transform.position|5:3:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.magStrength|1\n" +
		"item|Bar4|set|transform.position|0:-1:0|set|transform.rotation|0:0:0:1|set|transform.scale|1:1:1|set|item.direction|1|set|item.rotable|true|set|item.limitedRotation|false|set|item.minRotatitonLimit|0|set|item.maxRotatitonLimit|0|set|item.transmissionMoveDirection|1:0:0\n" +
		"item|IceBar5|set|transform.position|3:-2:0|set|transform.rotation|0:0:0.19509032:0.98078525|set|transform.scale|1:1:1|set|item.direction|1|set|item.rotable|true|set|item.limitedRotation|false|set|item.minRotatitonLimit|0|set|item.maxRotatitonLimit|0",
	};
}
