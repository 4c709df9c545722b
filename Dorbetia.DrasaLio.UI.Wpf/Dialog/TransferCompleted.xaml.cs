using System.Windows;
using System.Windows.Controls;
namespace Dorbetia.DrasaLio.UI.Wpf.Dialog
{
	/// <summary>
	/// Logic for the Interaction view.
	/// </summary>
	public partial class TransferCompleted : Window
	{
		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="EntriesOnPen"/>.
		/// </summary>
		public static readonly DependencyProperty EntriesOnPenProperty = DependencyProperty.Register(
			"EntriesOnPen",
			typeof(int),
			typeof(TransferCompleted),
			new PropertyMetadata(0));

		/// <summary>
		/// The <see cref="DependencyProperty"/> for <see cref="TransferredEntries"/>.
		/// </summary>
		public static readonly DependencyProperty TransferredEntriesProperty = DependencyProperty.Register(
			"TransferredEntries",
			typeof(int),
			typeof(TransferCompleted),
			new PropertyMetadata(0));
				
		/// <summary>
		/// Initializes a new instance of the <see cref="TransferCompleted"/> class.
		/// </summary>
		/// <param name="piEntriesOnPen">The number of entries on the pen.</param>
		/// <param name="piEntriesTransferred">The number of transferred entries.</param>
		/// <param name="poOwner">The owner window.</param>
		public TransferCompleted(int piEntriesOnPen, int piEntriesTransferred, Window poOwner)
		{			InitializeComponent();
			// The counts are shown through ElementName bindings. An unset count shows the default
			// 0.
			EntriesOnPen = piEntriesOnPen;
			TransferredEntries = piEntriesTransferred;

			// Owner is assigned only when one is given, because CenterOwner needs an owner.
			// Otherwise the dialog centers on the screen.
			if (poOwner != null)
			{
				Owner = poOwner;
				WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
			{
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
		}

		/// <summary>
		/// Gets or sets the entries on pen property from <see cref="TransferCompleted"/>.
		/// </summary>
		public int EntriesOnPen
		{
			get => (int)GetValue(EntriesOnPenProperty);
			set => SetValue(EntriesOnPenProperty, value);
		}

		/// <summary>
		/// Gets or transferred entries property from <see cref="TransferCompleted"/>.
		/// </summary>
		public int TransferredEntries
		{
			get => (int)GetValue(TransferredEntriesProperty);
			set => SetValue(TransferredEntriesProperty, value);
		}

		/// <summary>
		/// The core close method.
		/// </summary>
		/// <param name="poSender">The sender of <see cref="btnOK_Click"/>.</param>
		/// <param name="poEventArgs">The event args of <see cref="btnOK_Click"/>.</param>
		private void btnOK_Click(object poSender, RoutedEventArgs poEventArgs)
		{
			// No DialogResult is set, so this works whether the window was opened with Show or
			// ShowDialog. ShowDialog then returns false.
			Close();
		}
	}
}
