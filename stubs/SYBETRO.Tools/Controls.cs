// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SYBETRO.Tools.LoggingSystem.DLog;

namespace SYBETRO.Tools.Controls
{
    /// <summary>
    /// One shared, non-modal progress window: Start shows it with a text and a step count,
    /// ProgressInc advances one step, End hides it. Where no window can be shown (no display)
    /// it only counts and logs.
    /// </summary>
    public sealed class FormProgressBar
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        private static FormProgressBar _instance;

        private Form _form;
        private Label _label;
        private ProgressBar _bar;
        private bool _uiFailed;

        private FormProgressBar() { }

        public static FormProgressBar SingleInstance => _instance ?? (_instance = new FormProgressBar());

        public void Start(string text, int maximum, IWin32Window owner = null)
        {
            Log.Info($"{text} ({maximum})", nameof(Start));
            if (!EnsureForm()) return;
            _form.Text = text;
            _label.Text = text;
            _bar.Minimum = 0;
            _bar.Maximum = System.Math.Max(maximum, 1);
            _bar.Value = 0;
            if (!_form.Visible)
            {
                if (owner != null) _form.Show(owner);
                else _form.Show();
            }
            Application.DoEvents();
        }

        public void ProgressInc()
        {
            if (_form == null || !_form.Visible) return;
            if (_bar.Value < _bar.Maximum) _bar.Value++;
            Application.DoEvents();
        }

        public void End()
        {
            if (_form == null || !_form.Visible) return;
            _bar.Value = _bar.Maximum;
            _form.Hide();
            Application.DoEvents();
        }

        private bool EnsureForm()
        {
            if (_form != null && !_form.IsDisposed) return true;
            if (_uiFailed) return false;
            try
            {
                _form = new Form
                {
                    FormBorderStyle = FormBorderStyle.FixedDialog, ControlBox = false, ShowInTaskbar = false,
                    StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(400, 70),
                };
                _label = new Label { Left = 10, Top = 10, Width = 380, AutoEllipsis = true };
                _bar = new ProgressBar { Left = 10, Top = 35, Width = 380, Height = 22 };
                _form.Controls.Add(_label);
                _form.Controls.Add(_bar);
                return true;
            }
            catch (Exception e)
            {
                _uiFailed = true;
                _form = null;
                Log.Warn("Progress window cannot be shown: " + e.Message, nameof(Start));
                return false;
            }
        }
    }

    /// <summary>A modal dialog listing options; returns the index chosen, or -1 when cancelled.</summary>
    public class SelectionDialog : Form
    {
        private readonly ListBox _list;

        public SelectionDialog(string message, IList<string> options, string title)
        {
            Text = title;
            _list = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
            _list.Items.AddRange(options.Cast<object>().ToArray());
            if (_list.Items.Count > 0) _list.SelectedIndex = 0;
            _list.DoubleClick += (s, e) => { if (_list.SelectedIndex >= 0) { DialogResult = DialogResult.OK; Close(); } };
            DialogLayout.Build(this, message, _list);
        }

        public int ShowDialogAndGetSelectedOption()
        {
            return ShowDialog() == DialogResult.OK ? _list.SelectedIndex : -1;
        }
    }

    /// <summary>A modal dialog with one check box per option (all checked at first).</summary>
    public class SelectionCheckBoxesDialog : Form
    {
        private readonly CheckedListBox _list;

        private SelectionCheckBoxesDialog(string title, string message, IEnumerable<string> texts)
        {
            Text = title;
            _list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, IntegralHeight = false };
            foreach (string t in texts) _list.Items.Add(t, true);
            DialogLayout.Build(this, message, _list);
        }

        /// <summary>Shows the options (as text by toText) and returns those checked, or null when cancelled.</summary>
        public static List<T> ShowDialogAndGetSelectedOptions<T>(string title, string message, IEnumerable<T> options, Func<T, string> toText)
        {
            var items = options.ToList();
            using (var dlg = new SelectionCheckBoxesDialog(title, message, items.Select(o => toText != null ? toText(o) : o?.ToString())))
            {
                if (dlg.ShowDialog() != DialogResult.OK) return null;
                return dlg._list.CheckedIndices.Cast<int>().Select(i => items[i]).ToList();
            }
        }
    }

    internal static class DialogLayout
    {
        /// <summary>Message on top, the list in the middle, OK and Cancel at the bottom.</summary>
        public static void Build(Form form, string message, Control list)
        {
            form.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.ClientSize = new Size(420, 320);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Width = 80 };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Width = 80 };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            var label = new Label { Text = message, Dock = DockStyle.Top, Height = 40, Padding = new Padding(4) };
            form.Controls.Add(list);
            form.Controls.Add(buttons);
            form.Controls.Add(label);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }
    }
}
