using Dorbetia.DrasaLio.Models;
using Dorbetia.DrasaLio.UI.Core.Localization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Dorbetia.DrasaLio.UI.Wpf.Dialog
{
	/// <summary>
	/// Interaction logic for TransferringData.xaml
	/// </summary>
	public partial class TransferringData : Window
	{
		#region mdicAllInsulinTypes
		/// <summary>
		/// Keys are the display texts shown in the combo box, and the empty key gives a blank entry
		/// for NotSet. If two translations are equal, the initializer throws on the duplicate
		/// key.
		/// </summary>
		private readonly Dictionary<string, eInsulinUsageType> mdicAllInsulinTypes = new Dictionary<string, eInsulinUsageType>
			{
				{ "", eInsulinUsageType.NotSet },
				{DrasaLioTranslation.UI_Bolus, eInsulinUsageType.Bolus},
				{DrasaLioTranslation.UI_Basal, eInsulinUsageType.Basal},
				{DrasaLioTranslation.UI_Other, eInsulinUsageType.Other}
			};
		#endregion

		#region EntriesOnPen - property

		/// <summary>
		/// EntriesOnPen Dependency Property
		/// </summary>
		public static readonly DependencyProperty EntriesOnPenProperty =
			DependencyProperty.Register("EntriesOnPen", typeof(int), typeof(TransferringData),
				new PropertyMetadata(0));

		/// <summary>
		/// Gets or sets the EntriesOnPen property.
		/// </summary>
		public int EntriesOnPen
		{
			get { return (int)GetValue(EntriesOnPenProperty); }
			set { SetValue(EntriesOnPenProperty, value); }
		}

		#endregion EntriesOnPen - property

		#region SerialNumber - property

		/// <summary>
		/// SerialNumber Dependency Property
		/// </summary>
		public static readonly DependencyProperty SerialNumberProperty =
			DependencyProperty.Register("SerialNumber", typeof(string), typeof(TransferringData),
				new PropertyMetadata(""));

		/// <summary>
		/// Gets or sets the SerialNumber property.
		/// </summary>
		public string SerialNumber
		{
			get { return (string)GetValue(SerialNumberProperty); }
			set { SetValue(SerialNumberProperty, value); }
		}

		#endregion SerialNumber - property

		#region SelectedInsulinUsageType - property

		/// <summary>
		/// SelectedInsulinUsageType Dependency Property
		/// </summary>
		public static readonly DependencyProperty SelectedInsulinUsageTypeProperty =
			DependencyProperty.Register("SelectedInsulinUsageType", typeof(KeyValuePair<string, eInsulinUsageType>), typeof(TransferringData),
				new PropertyMetadata(new KeyValuePair<string, eInsulinUsageType>("", eInsulinUsageType.NotSet)));

		/// <summary>
		/// Gets or sets the SelectedInsulinUsageType property.
		/// </summary>
		public KeyValuePair<string, eInsulinUsageType> SelectedInsulinUsageType
		{
			get { return (KeyValuePair<string, eInsulinUsageType>)GetValue(SelectedInsulinUsageTypeProperty); }
			set { SetValue(SelectedInsulinUsageTypeProperty, value); }
		}

		/// <summary>
		/// This is the combo box ItemsSource. The selected pair is matched by value against these
		/// entries, so SelectedInsulinUsageType must be one of them to show as selected.
		/// </summary>
		public Dictionary<string, eInsulinUsageType> InsulinUsageTypes
		{
			get { return mdicAllInsulinTypes; }
		}

		#endregion SelectedInsulinUsageType - property

		#region PenError - property

		/// <summary>
		/// PenError Dependency Property
		/// </summary>
		public static readonly DependencyProperty PenErrorProperty =
			DependencyProperty.Register("PenError", typeof(string), typeof(TransferringData),
				new PropertyMetadata(""));

		/// <summary>
		/// Gets or sets the PenError property.
		/// </summary>
		public string PenError
		{
			get { return (string)GetValue(PenErrorProperty); }
			set { SetValue(PenErrorProperty, value); }
		}

		#endregion PenError - property

		public TransferringData(string ptSerialNumber, eInsulinUsageType peInsulinUsageType, int piEntriesOnPen, string ptPenError, Window poOwner)
		{
			InitializeComponent();
			this.EntriesOnPen = piEntriesOnPen;
			this.SerialNumber = ptSerialNumber;
			// First throws InvalidOperationException when the given type has no entry in the map,
			// so every value a caller passes must appear there.
			this.SelectedInsulinUsageType = mdicAllInsulinTypes.First(x => x.Value == peInsulinUsageType);
			this.PenError = ptPenError;
			// CenterOwner needs an owner; without one the dialog centers on the screen.
			if (poOwner != null)
			{
				this.Owner = poOwner;
				this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			else
				this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
		}

		private void btnOK_Click(object poSender, RoutedEventArgs poEventArgs)
		{
			// Setting DialogResult throws unless the window was opened with ShowDialog.
			DialogResult = true;
			this.Close();
		}

		private void btnClose_Click(object poSender, RoutedEventArgs poEventArgs)
		{
			// Esc also reaches this handler, since the Cancel button has IsCancel set.
			DialogResult = false;
			this.Close();
		}
	}
}
