namespace ReportApp {
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute ("ReceiptKardexRepDetails.xaml")]
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute (global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class ReceiptKardexRepDetails : global::Xamarin.Forms.ContentPage {
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]private global::Xamarin.Forms.ToolbarItem con;

		private void __InitComponentRuntime () {
#pragma warning disable 0618
			// Reads the layout of this page at run time and builds its controls.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml (this, typeof (ReceiptKardexRepDetails));
#pragma warning restore 0618
			// The lookup must run after LoadFromXaml, which builds the tree that holds the element
			// named "con"; before that, con would stay null.
			con = this.FindByName<global::Xamarin.Forms.ToolbarItem>("con");
		}
	}
}
