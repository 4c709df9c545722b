using MvvmCross.Platforms.Wpf.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Dorbetia.DrasaLio.UI.Wpf.UserControls.MVVMCross;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
namespace Dorbetia.DrasaLio.UI.Wpf.MVVMCross
{
	using MvvmCross.Presenters.Attributes;

	/// <summary>
	/// The View presenter for the drasalio solution inside the drasalio software.
	/// </summary>
	public class cDrasaLioViewPresenter : MvxWpfViewPresenter
	{
		/// <summary>
		/// The root view of the presenter.
		/// </summary>
		private readonly ContentControl moRootView;

		/// <summary>
		/// Initializes a new instance of the <see cref="cDrasaLioViewPresenter"/> class.
		/// </summary>
		/// <param name="poRootView">The root view of the presenter.</param>
		public cDrasaLioViewPresenter(ContentControl poRootView) : base(poRootView) 
		{
			moRootView = poRootView;
		}

		/// <summary>
		/// Registers the drasalio presentation attribute in addition to the base attribute types.
		/// </summary>
		public override void RegisterAttributeTypes()
		{
			base.RegisterAttributeTypes();

			// The show action builds the view and passes it to ShowDrasaLioView. The close action
			// reuses the base CloseWindow.
			AttributeTypesToActionsDictionary.Register<cDrasaLioPresentationAttribute>(
				(loViewType, loAttribute, loRequest) =>
				{
					var loFrameworkElement = WpfViewLoader.CreateView(loRequest);
					return ShowDrasaLioView(loFrameworkElement, loAttribute, loRequest);
				},
				(loViewModel, loAttribute) => CloseWindow(loViewModel));
		}

		/// <summary>
		/// Show the drasalio view.
		/// </summary>
		/// <param name="poFrameworkElement">The view to show.</param>
		/// <param name="poAttribute">The presentation attribute.</param>
		/// <param name="poRequest">The request for the view model.</param>
		/// <returns>Returns true if the view was shown.</returns>
		protected Task<bool> ShowDrasaLioView(FrameworkElement poFrameworkElement, cDrasaLioPresentationAttribute poAttribute, MvxViewModelRequest poRequest)
		{
			var ltDrasaLioContentControls = FindLogicalChildren<cDrasaLioContentControl>(moRootView);
			// The view is placed into a cDrasaLioContentControl only when exactly one exists below
			// the root. With none or several, it falls back to the default content presentation.
			if (ltDrasaLioContentControls != null && ltDrasaLioContentControls.Any() && ltDrasaLioContentControls.Count() <= 1)
			{
				var loContentControl = ltDrasaLioContentControls.First();
				loContentControl.Content = poFrameworkElement;

				return Task.FromResult(true);
			}

			return ShowContentView(poFrameworkElement, poAttribute, poRequest);
		}

		/// <summary>
		/// Finds all logical children of the given type below the given object.
		/// </summary>
		/// <typeparam name="T">The type of the children to find.</typeparam>
		/// <param name="poDepObj">The object to search in.</param>
		/// <returns>Returns all logical children of the given type.</returns>
		public static IEnumerable<T> FindLogicalChildren<T>(DependencyObject poDepObj) where T : DependencyObject
		{
			// A null root yields an empty sequence.
			if (poDepObj != null)
			{
				// Only the logical tree is searched, so elements created by templates are not
				// found. Children that are not DependencyObjects, such as plain string content,
				// are skipped.
				foreach (var loChild in LogicalTreeHelper.GetChildren(poDepObj))
				{
					if (loChild is DependencyObject loDepChild)
					{
						if (loDepChild is T loTypedChild)
						{
							yield return loTypedChild;
						}

						// Matching children are searched too, so nested matches are also returned,
						// each parent before its descendants.
						foreach (var loSubChild in FindLogicalChildren<T>(loDepChild))
						{
							yield return loSubChild;
						}
					}
				}
			}
		}
	}
}
