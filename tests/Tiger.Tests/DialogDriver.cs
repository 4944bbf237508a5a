using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Tiger.Tests
{
    /// <summary>
    /// Plays the user: while it lives, each modal dialog that opens gets the answer the test
    /// gives for it (null leaves it open), and its text is recorded.
    /// </summary>
    public sealed class DialogDriver : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 50 };
        public readonly List<string> Seen = new List<string>();

        public DialogDriver(Func<Form, DialogResult?> answer)
        {
            _timer.Tick += (sender, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal).ToList())
                {
                    var result = answer(form);
                    if (!result.HasValue) continue;
                    Seen.Add(form.Text + ": " + string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text)));
                    form.DialogResult = result.Value;
                }
            };
            _timer.Start();
        }

        /// <summary>Types the path into an open or save file dialog and accepts it.</summary>
        public static DialogResult? ChooseFile(Form dialog, string path)
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            ((Button)dialog.AcceptButton).PerformClick();
            return null;
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
