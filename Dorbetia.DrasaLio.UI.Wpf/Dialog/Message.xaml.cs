using System.Windows;
using System.Windows.Controls;
namespace Dorbetia.DrasaLio.UI.Wpf.Dialog
{
	/// <summary>
	/// Logic for the Interaction view.
	/// </summary>
	public partial class Message : Window
	{
		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="TitleText"/>.
		/// </summary>
		public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register(
			"TitleText",
			typeof(string),
			typeof(Message),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="ContentString"/>.
		/// </summary>
		public static readonly DependencyProperty ContentStringProperty = DependencyProperty.Register(
			"ContentString",
			typeof(string),
			typeof(Message),
			new PropertyMetadata(string.Empty));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="IsCancelVisisble"/>.
		/// </summary>
		public static readonly DependencyProperty IsCancelVisisbleProperty = DependencyProperty.Register(
			"IsCancelVisisble",
			typeof(bool),
			typeof(Message),
			new PropertyMetadata(false));

		/// <summary>
		/// Initializes a new instance of the <see cref="Message"/> class.
		/// </summary>
		/// <param name="ptTitle">The title of the message.</param>
		/// <param name="ptMessage">The message text.</param>
		/// <param name="pbIsCancelVisible">True if the cancel button is visible.</param>
		/// <param name="poOwner">The owner window.</param>
		public Message(string ptTitle, string ptMessage, bool pbIsCancelVisible, Window poOwner)
		{
			// The properties are set after InitializeComponent. The ElementName bindings in the
			// XAML still update because these are dependency properties.
			InitializeComponent();

			TitleText = ptTitle;
			ContentString = ptMessage;
			IsCancelVisisble = pbIsCancelVisible;
			
			// The owner is set before the window is shown. CenterOwner needs one, so without an
			// owner the dialog centers on the screen.
			Owner = poOwner;
			if (Owner != null) {
				WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}
		
		/// <summary>
		/// Gets or sets the content for <see cref="Message"/>.
		/// </summary>
		public string TitleText
		{
			get => (string)GetValue(TitleTextProperty);
			set => SetValue(TitleTextProperty, value);
		}
		
		/// <summary>
		/// Gets or sets the content string for <see cref="Message"/>.
		/// </summary>
		public string ContentString
		{
			get => (string)GetValue(ContentStringProperty);
			set => SetValue(ContentStringProperty, value);
		}
		
		/// <summary>
		/// Gets or sets if the Cancel button is visible for <see cref="Message"/>.
		/// </summary>
		public bool IsCancelVisisble
		{
			get => (bool)GetValue(IsCancelVisisbleProperty);
			set => SetValue(IsCancelVisisbleProperty, value);
		}

		/// <summary>
		/// The core close method.
		/// </summary>
		/// <param name="poSender">The sender of <see cref="btnClose_Click"/>.</param>
		/// <param name="poEventArgs">The event args of <see cref="btnClose_Click"/>.</param>
		private void btnClose_Click(object poSender, RoutedEventArgs poEventArgs)
		{
			// Setting DialogResult throws unless the window was opened with ShowDialog. Both the X
			// and Cancel buttons make ShowDialog return false.
			DialogResult = false;
			Close();
		}
				
		/// <summary>
		/// The click handler for the ok button.
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">The event args.</param>
		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// Only OK makes ShowDialog return true.
			DialogResult = true;
			Close();
		}
	}
}
