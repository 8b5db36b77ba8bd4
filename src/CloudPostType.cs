/// <summary>
/// The post kinds a cloud request can carry; CloudManager sends every request as Get.
/// </summary>
public enum CloudPostType
{
	Get
}
