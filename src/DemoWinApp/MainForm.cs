/*
 * Gives a window where request JSON typed in the top box is sent to RequestExtensions.Handle on
 * Send, and the answer appears in the read-only bottom box. Failures never reach the response box;
 * they show as alerts.
 */
using DemoWinApp.Extensions;
using System;
using System.Windows.Forms;

namespace DemoWinApp
{
    /// <summary>
    /// Request JSON above, Send, and the answer JSON below.
    /// </summary>
    public class MainForm : Form
    {
        readonly TextBox txtRequest = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
        readonly TextBox txtResponse = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, ReadOnly = true };
        readonly Button btnSend = new Button { Text = "Send", Dock = DockStyle.Fill };

        public MainForm()
        {
            Text = "DemoWinApp";
            Width = 640;
            Height = 480;
            // Request and answer rows share the height left after the button's fixed 32-pixel row.
            var layout = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 3 };
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            layout.RowStyles.Add(new RowStyle(SizeType.Absolute, 32));
            layout.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
            layout.Controls.Add(txtRequest, 0, 0);
            layout.Controls.Add(btnSend, 0, 1);
            layout.Controls.Add(txtResponse, 0, 2);
            Controls.Add(layout);
            btnSend.Click += BtnSend_Click;
        }

        private void BtnSend_Click(object sender, EventArgs e)
        {
            // Blank input alerts and returns before Handle runs.
            if (String.IsNullOrWhiteSpace(txtRequest.Text))
            {
                NotificationExtension.ShowAlert("Vui lòng nhập yêu cầu !");
                return;
            }
            try
            {
                txtResponse.Text = RequestExtensions.Handle(txtRequest.Text);
            }
            catch (Exception ex)
            {
                // Handle throws for bad JSON or failing crypto; the alert shows its message and
                // the previous answer stays in place.
                NotificationExtension.ShowAlert(ex.Message);
            }
        }
    }
}
