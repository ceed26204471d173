#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("AlveMex.Droid.Resource", IsApplication=true)]

namespace AlveMex.Droid
{
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "12.3.3.31")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
