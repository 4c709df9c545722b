/*
 * Event arguments that carry one settable boolean to handlers.
 */
namespace Dorbetia.DrasaLio.Models.DrasaLioEventArgs
{
	using System;

	public class BooleanEventArgs : EventArgs
	{
		public bool Value { get; set; }
	}
}
