#pragma warning disable 1591

namespace com.fenrevio.android.objects {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public class Attribute {
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public static int thumb_loading_small = 2130837504;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f070001
			public static int imgItem = 2131034113;
			
			// aapt resource value: 0x7f070003
			public static int imgMenuItem = 2131034115;
			
			// aapt resource value: 0x7f070000
			public static int rowLayout = 2131034112;
			
			// aapt resource value: 0x7f070002
			public static int txtText = 2131034114;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public static int CategoryRow = 2130903040;
			
			// aapt resource value: 0x7f030001
			public static int MenuItemRow = 2130903041;
			
			// aapt resource value: 0x7f030002
			public static int ResultRow = 2130903042;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f050001
			public static int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f050000
			public static int Hello = 2130968576;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
