using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace OrgChart.Tests.Helpers
{
    /// <summary>
    /// Answers the modal Windows Forms dialogs and message boxes that open while it lives, as a
    /// person would: a timer ticking inside the dialog's own message loop records each dialog's
    /// caption and text, then clicks the button with the next given text (or closes the form).
    /// </summary>
    internal sealed class ModalAnswerer : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly Queue<string> _answers;
        public readonly List<string> Seen = new List<string>();
        public Action<Form> OnForm;

        public ModalAnswerer(params string[] answers)
        {
            _answers = new Queue<string>(answers);
            _timer.Tick += delegate { _answerOpenForms(); };
            _timer.Start();
        }

        private void _answerOpenForms()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Seen.Add(form.Text + ": " + (text != null ? text.GetValue(form) : form.GetType().Name));
                OnForm?.Invoke(form);
                string answer = _answers.Count > 0 ? _answers.Dequeue() : null;
                Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == answer);
                if (button != null)
                    button.PerformClick();
                else
                    form.Close();
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
