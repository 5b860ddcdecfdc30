/*
 * Lists two software modes, Installed and AddFeature, with the default values 0 and 1.
 */
namespace fennoren.asdu.ui.ViewModel
{
	public enum SoftwareMode
	{
		Installed,
		AddFeature
	}
}
