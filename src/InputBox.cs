/*
 * Asks the user for one line of text in a modal dialog and returns whether OK was chosen, together
 * with the text. The static Show builds the box, runs it with ShowDialog and reads the text box
 * once the dialog has closed. Clicking OK or pressing Enter first passes the text to an optional
 * validator. The validator can refuse the entry: its message then appears in the red label and the
 * box stays open. Cancel, Escape or closing the window end the dialog without any validation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace csv2excel
{
    public delegate void InputBoxValidatingHandler(object sender, InputBoxValidatingArgs e);

    public class InputBoxValidatingArgs : EventArgs
    {
        /// <summary>
        /// The entry as typed, filled in before the handler runs.
        /// </summary>
        public string Text;
        // Set by the handler to refuse the entry; Message is then shown and the box stays open.
        public bool Cancel;
        public string Message;
    }

    public class InputBoxResult
    {
        /// <summary>
        /// True only when the dialog closed through an accepted OK.
        /// </summary>
        public bool OK;
        /// <summary>
        /// Read back even after Cancel, so it holds whatever was typed whether OK is true or false.
        /// </summary>
        public string Text;
    }

    /// <summary>
    /// A modal box that asks for one line of text, with OK and Cancel.
    /// </summary>
    public class InputBox : Form
    {
        TextBox textBox = new TextBox();
        Label messageLabel = new Label();
        /// <summary>
        /// May be null, and then every entry is accepted.
        /// </summary>
        InputBoxValidatingHandler validator;

        InputBox(string prompt, string title, string defaultText, InputBoxValidatingHandler validator)
        {
            this.validator = validator;
            Label promptLabel = new Label();
            Button okButton = new Button();
            Button cancelButton = new Button();

            promptLabel.Location = new Point(12, 9);
            promptLabel.Size = new Size(296, 24);
            promptLabel.Text = prompt;
            textBox.Location = new Point(12, 36);
            textBox.Size = new Size(296, 19);
            textBox.Text = defaultText;
            // The name lets Controls.Find reach the label from outside the class.
            messageLabel.Name = "messageLabel";
            messageLabel.Location = new Point(12, 60);
            messageLabel.Size = new Size(296, 16);
            messageLabel.ForeColor = Color.Red;
            okButton.Location = new Point(152, 82);
            okButton.Size = new Size(75, 23);
            okButton.Text = "OK";
            okButton.Click += new EventHandler(okButton_Click);
            cancelButton.Location = new Point(233, 82);
            cancelButton.Size = new Size(75, 23);
            cancelButton.Text = "キャンセル";
            // Cancel closes the modal dialog by itself, with no handler and no validation.
            cancelButton.DialogResult = DialogResult.Cancel;

            this.Text = title;
            this.ClientSize = new Size(320, 117);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            // Enter runs okButton_Click, so typed entries confirmed with Enter are validated too.
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.Controls.AddRange(new Control[] { promptLabel, textBox, messageLabel, okButton, cancelButton });
        }

        public static InputBoxResult Show(string prompt, string title, string defaultText, InputBoxValidatingHandler validator)
        {
            using (InputBox box = new InputBox(prompt, title, defaultText, validator))
            {
                InputBoxResult result = new InputBoxResult();
                // The text is read after ShowDialog returns but before the using block disposes
                // the box.
                result.OK = (box.ShowDialog() == DialogResult.OK);
                result.Text = box.textBox.Text;
                return result;
            }
        }

        void okButton_Click(object sender, EventArgs e)
        {
            if (validator != null)
            {
                InputBoxValidatingArgs args = new InputBoxValidatingArgs();
                args.Text = textBox.Text;
                validator(this, args);
                if (args.Cancel)
                {
                    messageLabel.Text = args.Message;
                    return;
                }
            }
            // The OK button has no DialogResult of its own, so a refused entry simply returns and
            // the box stays open, while this assignment closes the modal form.
            DialogResult = DialogResult.OK;
        }
    }
}
