namespace EvtaBex.Droid {
	
	public partial class Resource {
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020370
			public const int ks_sw_close = 2130838384;
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Tabbar = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Toolbar = 2130903041;
		}
	}
}
