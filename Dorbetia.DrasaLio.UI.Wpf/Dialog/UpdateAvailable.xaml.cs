/*
 * A dialog window that shows a title, a message and an optional cancel button, then reports the
 * user's choice to whoever opened it. The constructor copies its arguments into three dependency
 * properties that the XAML can bind to. It centers the window on the owner if one is given,
 * otherwise on the screen. The OK handler returns true and the close handler returns false through
 * DialogResult.
 */
using System.Windows;

namespace Dorbetia.DrasaLio.UI.Wpf.Dialog
{
	/// <summary>
	/// Interaction logic for UpdateAvailable.xaml
	/// </summary>
	public partial class UpdateAvailable : Window
	{
		#region TitleText - property

		/// <summary>
		/// TitleText Dependency Property
		/// </summary>
		public static readonly DependencyProperty TitleTextProperty =
			DependencyProperty.Register("TitleText", typeof(string), typeof(UpdateAvailable),
				new PropertyMetadata(string.Empty));

		/// <summary>
		/// Gets or sets the TitleText property.
		/// </summary>
		public string TitleText
		{
			get { return (string)GetValue(TitleTextProperty); }
			set { SetValue(TitleTextProperty, value); }
		}

		#endregion TitleText - property

		#region ContentString - property

		/// <summary>
		/// ContentString Dependency Property
		/// </summary>
		public static readonly DependencyProperty ContentStringProperty =
			DependencyProperty.Register("ContentString", typeof(string), typeof(UpdateAvailable),
				new PropertyMetadata(string.Empty));

		/// <summary>
		/// Gets or sets the ContentString property.
		/// </summary>
		public string ContentString
		{
			get { return (string)GetValue(ContentStringProperty); }
			set { SetValue(ContentStringProperty, value); }
		}

		#endregion ContentString - property

		#region IsCancelVisisble - property

		/// <summary>
		/// IsCancelVisisble Dependency Property
		/// </summary>
		public static readonly DependencyProperty IsCancelVisisbleProperty =
			DependencyProperty.Register("IsCancelVisisble", typeof(bool), typeof(UpdateAvailable),
				new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets the IsCancelVisisble property.
		/// </summary>
		public bool IsCancelVisisble
		{
			// Bindings in the XAML must use this exact property name, spelling included, or they
			// will not resolve.
			get { return (bool)GetValue(IsCancelVisisbleProperty); }
			set { SetValue(IsCancelVisisbleProperty, value); }
		}

		#endregion IsCancelVisisble - property

		/// <summary>
		/// poOwner may be null. The check below reads Owner after it is assigned, so a null owner
		/// selects CenterScreen.
		/// </summary>
		public UpdateAvailable(string ptTitle, string ptMessage, bool pbIsCancelVisible, Window poOwner)
		{
			InitializeComponent();
			this.TitleText = ptTitle;
			this.ContentString = ptMessage;
			this.IsCancelVisisble = pbIsCancelVisible;
			this.Owner = poOwner;
			if (this.Owner != null)
				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			else
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		private void btnClose_Click(object poSender, RoutedEventArgs poEventArgs)
		{
			// DialogResult can only be set if the window was opened with ShowDialog; WPF throws
			// otherwise.
			DialogResult = false;
			this.Close();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// True tells the code that called ShowDialog that the user confirmed.
			DialogResult = true;
			this.Close();
		}
	}
}
