/*
 * Sets or removes the instrument password on a configuration tab page. Init builds two masked text
 * boxes limited to seven characters and a remove button. FillList decides whether the page is
 * visible and directs device calls to the messbox's CAN id. Apply accepts the new text only if it
 * passes the Code 93 charset check and equals the repeat entry, and then writes it to the device.
 * Removing empties both boxes and applies at once.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using SydaTia;
using DalmeRex;
using Obbera.UI.Controls;
using Obbera.UI.Errors;
using ElnoRex;

namespace Obbera.Modul.Obbera350_2010.TabPages2010
{
  internal class TabPagePassword2010 : TabPageConfig2010
  {
    // members
    private const int MAX_LEN_PWD = 7;
    private System.Resources.ResourceManager m_rm;
    private Database m_database;
    private TTextBox m_textNewPassword;
    private TTextBox m_textRepeatPassword;

    // construction/destruction

    public TabPagePassword2010(ResourceManager rm, Database database)
    {
      RequiresPassword = true;
      m_rm = rm;
      m_database = database;

      this.Text = Localize.GetText(m_rm, "Tab.Password.Text");
    }

    // delegates

    public override void Init()
    {
      base.Init();

      //avoid flash
      base.Visible = false;

      string strNewPassword = Localize.GetText(m_rm, "Label.NewPassword.Text");
      string strRepeatPassword = Localize.GetText(m_rm, "Label.RepeatPassword.Text");
      TLabel labelNewPassword = new TLabel(strNewPassword, 10, 10);
      TabPage.Controls.Add(labelNewPassword);

      TLabel labelRepeatPassword = new TLabel(strRepeatPassword, 10, labelNewPassword.Bottom + 12);
      TabPage.Controls.Add(labelRepeatPassword);


      m_textNewPassword = new TTextBox();
      m_textNewPassword.Top = 10;
      // Both boxes start 10 px right of the wider of the two labels.
      m_textNewPassword.Left = Math.Max(labelNewPassword.Right, labelRepeatPassword.Right) + 10;

      // self
      TabPage.Controls.Add(m_textNewPassword);
      // self
      m_textNewPassword.TextChanged += new EventHandler(OnNewPasswordChanged);
      m_textNewPassword.PasswordChar = '*';
      m_textNewPassword.MaxLength = MAX_LEN_PWD;


      m_textRepeatPassword = new TTextBox();
      m_textRepeatPassword.Top = m_textNewPassword.Bottom + 10;
      m_textRepeatPassword.Left = m_textNewPassword.Left;
      TabPage.Controls.Add(m_textRepeatPassword);
      m_textRepeatPassword.PasswordChar = '*';
      m_textRepeatPassword.MaxLength = MAX_LEN_PWD;

      this.TabPage.Resize += new EventHandler(this.OnResizePage);

      // button: remove password
      TButtonX removeButton = new TButtonX(m_rm, "RemovePassword");
      base.Buttons.Add(removeButton);
      TabPage.Controls.Add(removeButton);

      // self
      removeButton.Click += new EventHandler(this.OnRemovePassword);

      //infobox
      InfoBox.Text = Localize.GetText(m_rm, "Infobox.Password1.Text") + " " +
        Localize.GetText(m_rm, "Infobox.Password2.Text") + " " +
        Localize.GetText(m_rm, "Infobox.Password3.Text");

      Connected = false;
      this.Resize();
    }

    private void OnRemovePassword(object sender, System.EventArgs e)
    {
      // Both boxes are emptied so they are equal. The page is marked dirty so that the apply sends
      // the empty text as the password, provided the charset check accepts it.
      m_textNewPassword.Text = "";
      m_textRepeatPassword.Text = "";
      IsDirty = true;
      DoApply();
    }

    protected override void FillList()
    {
      if (Messbox != null && Connected)
      {
        switch (Messbox.DeviceType)
        {
          case DeviceType.DevconnMobile:
            this.Visible = true;
            break;
          case DeviceType.Obbera350XL:
            // An Obbera350XL page is visible only when no messbox is registered under key 1.
            this.Visible = !Device.Messboxes.Keys.Contains(1);
            break;
          default:
            this.Visible = false;
            break;
        }
      }
      else
      {
        this.Visible = false;
      }

      if (!Connected || Messbox == null)
        return;

      try
      {
        // A failure while setting the CAN id is ignored.
        m_device.CanID = Messbox.CanID;
      }
      catch
      {
      }
    }


    public override ApplyStatus Apply()
    {
      ApplyStatus status = ApplyStatus.OK;

      if (this.IsDirty)
      {
        // valid characters for password? (no umlaut)
        if (!CharsetChecker.IsValidCode93(m_textNewPassword.Text, true))
        {
          // The cursor is reset before the error dialog so it does not stay in a busy state.
          System.Windows.Forms.Cursor.Current = Cursors.Default;
          Error.showError(m_rm, 28121);
          status = ApplyStatus.Failed;
        }
        else
        {
          // check if texts coincide
          if (m_textNewPassword.Text == m_textRepeatPassword.Text)
          {
            m_device.CanID = Messbox.CanID;
            m_device.Password = m_textNewPassword.Text;
            // The dirty flag is cleared only after a successful write; failures keep it set.
            IsDirty = false;
          }
          else
          {
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            Error.showError(m_rm, 28103);
            status = ApplyStatus.Failed;
        }
      }
      }
      return status;
    }

    private void OnNewPasswordChanged(object sender, System.EventArgs e)
    {
      // avoid leaving the tab if password has unvalid characters
      this.IsDirty = true;

      string text = m_textNewPassword.Text;
      // valid characters for password? (no umlaut)
      if (!CharsetChecker.IsValidCode93(text, true))
      {
        // The error appears on every keystroke for as long as the text contains an invalid
        // character.
        Error.showError(m_rm, 28121);
      }
    }

    private void OnResizePage(object sender, EventArgs e)
    {
      this.Resize();
    }
  }
}
