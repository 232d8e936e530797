/*
 * Record of one state entry: state name, reason, changer, date and display color.
 */
using System;
using System.Windows.Media;

namespace Valsato.Core.WPF
{
	public class StateInfo
	{
		public string Reason { get; set; }
		public string Who { get; set; }
		public string Name { get; set; }
		public DateTime Date { get; set; }
		public Color Color { get; set; }
	}
}
