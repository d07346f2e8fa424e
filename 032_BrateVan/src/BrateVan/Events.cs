/*
 * Carries data for two events: the rectangle bounds of a newly added field, and the report field
 * that was deleted. Parameterless constructors start from Rectangle.Empty or null, and the
 * settable properties let the value be filled in after construction.
 */
using System;
using System.Drawing;


namespace BrateVan
{
    public class TFieldAddedEventArgs:EventArgs
    {
        private Rectangle m_rectNewField;

        public TFieldAddedEventArgs()
        {
            m_rectNewField = Rectangle.Empty;
        }


        public TFieldAddedEventArgs(Rectangle rectNewField)
        {
            m_rectNewField = rectNewField;
        }

        public Rectangle Bounds
        {
            set { m_rectNewField = value; }
            get { return m_rectNewField; }
        }
    }

    public class TFieldDeletedEventArgs : EventArgs
    {
        private TReportField m_reportFieldDeleted;

        public TFieldDeletedEventArgs()
        {
            // Without an argument, DeletedField returns null until it is set.
            m_reportFieldDeleted = null;
        }

        public TFieldDeletedEventArgs(TReportField reportFieldDeleted)
        {
            m_reportFieldDeleted = reportFieldDeleted;
        }

        public TReportField DeletedField
        {
            set { m_reportFieldDeleted = value; }
            get { return m_reportFieldDeleted; }
        }
    }
}
