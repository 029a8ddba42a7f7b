#pragma warning disable 1591

namespace Plugin.TalroVik.PlatformImplementations {
	
	
	/// <summary>
	/// Android resource identifiers
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.93")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f030000
			public static int colorAccent = 2130771968;
			
			// aapt resource value: 0x7f030001
			public static int colorPrimary = 2130771969;
			
			// aapt resource value: 0x7f030002
			public static int colorPrimaryDark = 2130771970;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f010001
			public static int ic_launcher_background = 2130837505;
			
			// aapt resource value: 0x7f010002
			public static int ic_launcher_foreground = 2130837506;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7f020000
			public static int ic_launcher = 2130903040;
			
			// aapt resource value: 0x7f020001
			public static int ic_launcher_round = 2130903041;
			
			static Mipmap() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f040000
			public static int app_name = 2130968576;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
