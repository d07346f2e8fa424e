/*
 * Settings tab for one numeric logger interval stored in the database config. Init loads the
 * current value into an entry mask with a single numeric line, and any change to the mask marks
 * the page dirty. Apply reads the field back and stores it as an integer, returning OK whether or
 * not anything was saved.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using Obbera.UI;
using Obbera.UI.Controls;
using Obbera.UI.Vista;
using SydaTia;
using DalmeRex;

namespace Obbera.Modul.Service
{
    class TabPageLoggerIntervall : TabPageConfigure
    {
        private DalmeRex.Database          m_database;
        private ResourceManager            m_rm;
        private bool                       m_bDirty;
        private TInfoBox                   m_infoBox;
        private TEntryMask                 m_entryProgram;

        public TabPageLoggerIntervall(ResourceManager rm, DalmeRex.Database database)
        {
            m_bDirty                       = false;
            m_rm                           = rm;
            m_database                     = database;
            base.Text                      = SydaTia.Localize.GetText(m_rm, "Label.Logger.Text");
        }       
        
        public override void Init()
        {
            DalmeRex.Config config         = new DalmeRex.Config(m_database);
            
            TabPage.AutoScroll             = true;

            // Info
            String infoText = SydaTia.Localize.GetText(m_rm, "Info.LoggerIntervall.Text");
            // The initial top of 20 is replaced by OnResize, which pins the box 90 pixels above
            // the page bottom.
            m_infoBox                      = new TInfoBox(infoText, 10, 20,500, 80);
            TabPage.Controls.Add(m_infoBox);

            m_entryProgram                = new TEntryMask();
            m_entryProgram.Left            = 10;
            m_entryProgram.Top             = 10;
            
            base.TabPage.Controls.Add(m_entryProgram);
            
            m_entryProgram.AddLineNumericUpDownLabel(SydaTia.Localize.GetText(m_rm, "Label.LoggerIntervall.Text"), "LoggerIntervall", 80, 10, 3600, "sec", 50);

            SydaTia.FieldList fields    = new SydaTia.FieldList();
            // The field names must match the names given to the mask line ("LoggerIntervall") and
            // its unit ("sec") so that Fill and Read find them.
            fields.AddField("LoggerIntervall", config.LoggerIntervall.ToString());
            fields.AddField("sec", "sec");
            m_entryProgram.Fill(fields);

            // Attached only after Fill, so loading the stored value does not mark the page dirty.
            m_entryProgram.TextChanged    += new EventHandler(OnTextChanged);
            TabPage.Resize                += new EventHandler(OnResize);
            OnResize(this, EventArgs.Empty);
        }

        private void OnResize(object sender, EventArgs e)
        {
            m_infoBox.Top                  = TabPage.Height - 90;
            m_infoBox.Width                = TabPage.Width - 30;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            // Any edit sets the flag, even one that restores the original value.
            m_bDirty                       = true;
            OnDirty();
        }

        public override ApplyResult Apply()
        {
            
                if (m_bDirty)
                {
                    DalmeRex.Config config         = new DalmeRex.Config(m_database);
                
                    SydaTia.FieldList fields    = new SydaTia.FieldList();
                    m_entryProgram.Read(fields);
                    // Convert.ToInt32 throws if the field text is not an integer, and Apply does
                    // not catch it.
                    config.LoggerIntervall         = System.Convert.ToInt32(fields.GetField("LoggerIntervall"));
                    
                }

                return ApplyResult.OK;
        }

    } // class
} // namespace
