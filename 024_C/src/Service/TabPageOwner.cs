/*
 * Settings tab for the owner's contact details and a logo image, both stored through the database.
 * Init fills an entry mask with eight text lines from config and places a label, picture box and
 * file button to its right, with an info box below. OnEntryOwnerResize recomputes that layout
 * whenever the mask or the page resizes. Editing text or loading a new image marks the page dirty.
 * Apply validates the mask, then writes all eight fields and the current bitmap and clears the
 * flag.
 */
using System;
using System.Data;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Vista;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Service
{
    class TabPageOwner : TabPageConfigure
    {
        private DalmeRex.Database         m_database;
        private ResourceManager           m_rm;
        private TEntryMask                m_entryOwner;

        private TLabel                    m_labelLogo;
        private TInfoBox                  m_infoBox;
        private PictureBox                m_pictureLogo;
        private TButtonX                  m_buttonLogoFile;
        /// <summary>
        /// Current logo: loaded from the database in Init, replaced by OnFileClicked, and written
        /// back by Apply.
        /// </summary>
        private Bitmap                    m_bitmapLogo;

        private bool                      m_bDirty;

        public TabPageOwner(ResourceManager rm, DalmeRex.Database database)
        {
            m_bDirty                      = false;
            m_rm                          = rm;
            m_database                    = database;
            base.Text                     = SydaTia.Localize.GetText(m_rm, "Tab.Owner.Text");
        }
        
        public override void Init()
        {
            DalmeRex.Config config        = new Config(m_database);
            
            TabPage.AutoScroll            = true;
            
            m_entryOwner                  = new TEntryMask();
            m_entryOwner.Left             = 10;
            m_entryOwner.Top              = 10;
            base.TabPage.Controls.Add(m_entryOwner);

            // The second argument of each line is the field name that Fill and Read use, so it
            // must match the keys in the field lists below and in Apply.
            m_entryOwner.AddLineText(m_rm.GetString("Label.Company.Text"),  "Company",  200, 64);
            m_entryOwner.AddLineText(m_rm.GetString("Label.Street.Text"),   "Street",   200, 64);
            m_entryOwner.AddLineText(m_rm.GetString("Label.City.Text"),     "City",     200, 64);
            m_entryOwner.AddLineText(m_rm.GetString("Label.Phone.Text"),    "Phone",    200, 64);
            m_entryOwner.AddLineText(m_rm.GetString("Label.Fax.Text"),      "Fax",      200, 64);
            m_entryOwner.AddLineText(m_rm.GetString("Label.Mobile.Text"),   "Mobile",   200, 64);
            // The e-mail line gets a filter; Apply calls the mask's Check before saving.
            m_entryOwner.AddLineText(m_rm.GetString("Label.Email.Text"),    "Email",    200, 64, TEntryMaskFilter.EMail);
            m_entryOwner.AddLineText(m_rm.GetString("Label.Homepage.Text"), "Homepage", 200, 64);

            SydaTia.FieldList fields   = new SydaTia.FieldList();
            fields.AddField("Company",  config.OwnerCompany);
            fields.AddField("Street",   config.OwnerStreet);
            fields.AddField("City",     config.OwnerCity);
            fields.AddField("Phone",    config.OwnerPhone);
            fields.AddField("Fax",      config.OwnerFax);
            fields.AddField("Mobile",   config.OwnerMobile);
            fields.AddField("Email",    config.OwnerEmail);
            fields.AddField("Homepage", config.OwnerHomepage);
            m_entryOwner.Fill(fields);
        
            // Logo
            m_labelLogo                   = new TLabel();
            m_labelLogo.Text              = SydaTia.Localize.GetText(m_rm, "Label.Logo.Text");
            m_labelLogo.TextAlign         = ContentAlignment.MiddleRight;
            base.TabPage.Controls.Add(m_labelLogo);

            DalmeRex.Logo logo            = new Logo(m_database);
            m_bitmapLogo                  = logo.UserLogo;

            m_pictureLogo                 = new PictureBox();
            m_pictureLogo.SizeMode        = PictureBoxSizeMode.Zoom;
            m_pictureLogo.Width           = 200;
            m_pictureLogo.Height          = 200;
            m_pictureLogo.BackColor       = Color.White;
            m_pictureLogo.Image           = m_bitmapLogo;
            base.TabPage.Controls.Add(m_pictureLogo);

            m_buttonLogoFile              = new TButtonX(m_rm, "LogoFile");
            m_buttonLogoFile.Click       += new EventHandler(OnFileClicked);
            base.TabPage.Controls.Add(m_buttonLogoFile);

            // Info
            m_infoBox                     = new TInfoBox(SydaTia.Localize.GetText(m_rm, "Infobox.Owner.Text"), 10, m_entryOwner.Bottom + 20, 500, 80);
            TabPage.Controls.Add(m_infoBox);

            // Both the mask's and the page's resize events lead to the same layout routine.
            m_entryOwner.Resize          += new EventHandler(OnEntryOwnerResize);
            TabPage.Resize               += new EventHandler(OnResize);
            OnResize(this, EventArgs.Empty);

            // Attached last, so filling the mask with stored values does not mark the page dirty.
            m_entryOwner.TextChanged     += new EventHandler(OnTextChanged);        
        } // init

        private void OnResize(object sender, EventArgs e)
        {
            OnEntryOwnerResize(this, e);
        } // onresize

        /// <summary>
        /// Places the logo label 25 pixels right of the mask, the picture 5 pixels after the label,
        /// and the button 10 pixels after the picture, aligned with its bottom. The info box goes
        /// 10 pixels below the lower of the picture and the mask, or 90 pixels above the page
        /// bottom if that is lower. For example, with a mask bottom of 230 and a picture bottom of
        /// 210, the result is 240; on a 500-pixel page it becomes 410, but on a 300-pixel page it
        /// stays 240.
        /// </summary>
        private void OnEntryOwnerResize(object sender, EventArgs e)
        {
            int iWidthColumn1             = m_entryOwner.WidthColumn1;

            m_labelLogo.Left              = m_entryOwner.Right + 25;
            m_labelLogo.Top               = m_entryOwner.Top;

            m_pictureLogo.Left            = m_labelLogo.Right + 5;
            m_pictureLogo.Top             = m_entryOwner.Top;

            m_buttonLogoFile.Left         = m_pictureLogo.Right + 10;
            m_buttonLogoFile.Top          = m_pictureLogo.Bottom - m_buttonLogoFile.Height;

            int iBottom                   = m_pictureLogo.Bottom;
            if (iBottom < m_entryOwner.Bottom)
            {
                iBottom                   = m_entryOwner.Bottom;
            }
            iBottom                      += 10;

            if (TabPage.Height - 90 > iBottom)
            {
                iBottom                   = TabPage.Height - 90;
            }

            m_infoBox.Top                 = iBottom;
            m_infoBox.Width               = TabPage.Width - 30;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            m_bDirty                      = true;
            OnDirty();
        }

        public override ApplyResult Apply()
        {
            if (m_bDirty)
            {
                // On a failed check the flag stays set, so the next Apply tries again.
                if (!m_entryOwner.Check())
                {
                    return ApplyResult.Failed;
                }

                SydaTia.FieldList fields = new SydaTia.FieldList();
                m_entryOwner.Read(fields);

                DalmeRex.Config config      = new DalmeRex.Config(m_database);
                config.OwnerCompany         = fields.GetField("Company");
                config.OwnerStreet          = fields.GetField("Street");
                config.OwnerCity            = fields.GetField("City");
                config.OwnerPhone           = fields.GetField("Phone");
                config.OwnerFax             = fields.GetField("Fax");
                config.OwnerMobile          = fields.GetField("Mobile");
                config.OwnerEmail           = fields.GetField("Email");
                config.OwnerHomepage        = fields.GetField("Homepage");

                DalmeRex.Logo logo          = new Logo(m_database);
                // The logo is written whenever the page is dirty, even if only the text changed.
                logo.UserLogo               = m_bitmapLogo;

                m_bDirty                    = false;
                return ApplyResult.OK;
            }

            return ApplyResult.OK;
        }

        private void OnFileClicked(object sender, EventArgs e)
        {
            VOpenFileDialog dlg           = new VOpenFileDialog();
            dlg.CheckFileExists            = true;
            dlg.Filter                     = m_rm.GetString("Images") + "|*.bmp;*.gif;*.jpg;*.tif;*.png|" +
                                             m_rm.GetString("AllFiles") + "|*.*";
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            try
            {
                // If the file cannot be loaded as an image, the exception is swallowed by the
                // empty catch, and the previous logo and dirty state stay as they were.
                m_bitmapLogo                = new Bitmap(dlg.FileName);

                // correct bitmap size
                if ((m_bitmapLogo.Width > 250) || (m_bitmapLogo.Height > 250))
                {
                    // The divisor is the larger of width/250 and height/250, so the image fits
                    // within 250×250 and keeps its aspect ratio. For example, 1000×500 gives 4 and
                    // 2, so 4, which yields 250×125; 300×100 gives 1.2, which yields 250×83 after
                    // truncation.
                    float fFaktor            = m_bitmapLogo.Width / 250.0F;
                    float fFaktor2           = m_bitmapLogo.Height / 250.0F;
                    if (fFaktor2 > fFaktor)
                    {
                        fFaktor              = fFaktor2;
                    }

                    int iWidth               = (int)(((float)m_bitmapLogo.Width) / fFaktor);
                    int iHeight              = (int)(((float)m_bitmapLogo.Height) / fFaktor);

                    // The scaled copy replaces the loaded bitmap, so the smaller image is both
                    // displayed and later saved by Apply.
                    Bitmap bitmapLogo        = new Bitmap(iWidth, iHeight);

                    using (Graphics g = Graphics.FromImage(bitmapLogo))
                    {
                        g.DrawImage(m_bitmapLogo, 0, 0, iWidth, iHeight);
                    }
                    m_bitmapLogo             = bitmapLogo;
                }

                m_pictureLogo.Image          = m_bitmapLogo;

                m_bDirty                     = true;
                OnDirty();
            }
            catch
            {
            }

        } // onfileclicked
    } // class
} // namespace
