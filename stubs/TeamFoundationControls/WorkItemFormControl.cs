// Stand-in for the Team Foundation Server work item form: a plain panel with one label and one
// editor for each field that the form definition names (every field of the item without one). An
// editor is a list where the field has allowed values; edits go straight into the item, and the
// editors follow the item's FieldChanged. Not Microsoft code.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.WorkItemTracking.Controls
{
	public class WorkItemFormControl : UserControl
	{
		WorkItem _item;
		string _formDefinition;
		bool _readOnly;
		bool _showing;
		readonly Dictionary<Control, Field> _editors = new Dictionary<Control, Field>();

		public WorkItem Item
		{
			get { return _item; }
			set
			{
				if (_item != null)
					_item.FieldChanged -= Item_FieldChanged;
				_item = value;
				if (_item != null)
					_item.FieldChanged += Item_FieldChanged;
				Build();
			}
		}

		/// <summary>
		/// The form's XML: its Control elements with a FieldName give the fields and their order.
		/// </summary>
		public string FormDefinition
		{
			get { return _formDefinition; }
			set { _formDefinition = value; Build(); }
		}

		public bool ReadOnly
		{
			get { return _readOnly; }
			set { _readOnly = value; Build(); }
		}

		/// <summary>
		/// LayoutTargetName and ServiceProvider are only stored in this stub and nothing here reads
		/// them; the real control uses the layout target name to choose which Layout element of the
		/// form definition it renders.
		/// </summary>
		public string LayoutTargetName { get; set; }
		public IServiceProvider ServiceProvider { get; set; }
		public Color UserActionRequiredBackColor { get; set; }
		public Color UserActionRequiredForeColor { get; set; }

		IEnumerable<KeyValuePair<string, Field>> FormFields()
		{
			List<Field> fields = _item.Fields.Cast<Field>().ToList();
			XElement form = null;
			try
			{
				if (!string.IsNullOrEmpty(_formDefinition))
					form = XElement.Parse(_formDefinition);
			}
			catch (System.Xml.XmlException)
			{
			}
			if (form == null)
				return fields.Select(f => new KeyValuePair<string, Field>(f.Name, f));
			return from control in form.Descendants("Control")
				   let field = fields.FirstOrDefault(f => f.ReferenceName == (string)control.Attribute("FieldName"))
				   where field != null
				   select new KeyValuePair<string, Field>((string)control.Attribute("Label") ?? field.Name, field);
		}

		void Build()
		{
			SuspendLayout();
			foreach (Control control in Controls.Cast<Control>().ToList())
				control.Dispose();
			_editors.Clear();
			if (_item != null)
			{
				TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
				table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
				table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
				foreach (KeyValuePair<string, Field> entry in FormFields())
				{
					Field field = entry.Value;
					Control editor;
					if (field.HasAllowedValuesList)
					{
						ComboBox list = new ComboBox();
						list.Items.AddRange(field.AllowedValues.Cast<object>().ToArray());
						editor = list;
					}
					else
					{
						editor = new TextBox();
					}
					editor.Name = field.ReferenceName;
					editor.Dock = DockStyle.Fill;
					editor.Enabled = !_readOnly && field.IsEditable;
					_editors.Add(editor, field);
					table.Controls.Add(new Label { Text = entry.Key, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top, Margin = new Padding(3, 6, 3, 0) });
					table.Controls.Add(editor);
					editor.TextChanged += Editor_TextChanged;
				}
				Controls.Add(table);
				ShowValues();
			}
			ResumeLayout();
		}

		static string Text(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		void ShowValues()
		{
			_showing = true;
			foreach (KeyValuePair<Control, Field> entry in _editors)
			{
				if (entry.Key.Text != Text(entry.Value.Value))
					entry.Key.Text = Text(entry.Value.Value);
				bool valid = entry.Value.Status == FieldStatus.Valid;
				entry.Key.BackColor = valid ? SystemColors.Window : UserActionRequiredBackColor;
				entry.Key.ForeColor = valid ? SystemColors.WindowText : UserActionRequiredForeColor;
			}
			_showing = false;
		}

		void Editor_TextChanged(object sender, EventArgs e)
		{
			Control editor = (Control)sender;
			Field field = _editors[editor];
			if (!_showing && editor.Text != Text(field.Value))
				field.Value = editor.Text.Length == 0 ? null : editor.Text;
		}

		void Item_FieldChanged(object sender, WorkItemEventArgs e)
		{
			ShowValues();
		}
	}
}
