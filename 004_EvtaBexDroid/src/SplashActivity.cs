using Android.App;

namespace EvtaBex.Droid
{
	/// <summary>
	/// The launch screen activity that MyApplication leaves asleep; it shows nothing of its own.
	/// </summary>
	public class SplashActivity : Activity
	{
	}
}
