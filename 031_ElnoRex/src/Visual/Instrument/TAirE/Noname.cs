/*
 * Creates a placeholder customer and a heating system belonging to it, fills their ID and name
 * fields with one localized text, and returns the heating system's SystemID. The constructor keeps
 * the database and program type and builds a resource manager over this assembly.
 * CreateBothAndGetLocation then inserts the customer first and the heating system second, taking
 * the CustomerID from the customer's field list so that both records carry the same key.
 */
using System.Resources;
using System.Windows.Forms;
using System.Reflection;

using SydaTia;
using DalmeRex;

namespace ElnoRex
{
    public class Noname
    {
        #region Member Variables

            public const float   DEFAULT_ABS_PRESSURE = 920.0f;
            private ProgramType    m_programType;
            private Database        m_database;
            private ResourceManager m_rm;

        #endregion Member Variables

        #region Public Methods

            public Noname (Database database, ProgramType programType)
            {
                m_database = database;
                m_programType = programType;
                m_rm = new ResourceManager("ElnoRex.ElnoRex", GetType().Assembly);
            }

            public string CreateBothAndGetLocation(HeatingSystem heatingSystem)
            {
                // Read once and reused, so every ID and name field of both records holds the same
                // string.
                string strDummyName = LocalizedDummyName;

                FieldList customerFieldList = new FieldList();
                Customer customer = new Customer(m_database);

                customerFieldList.AddField("CustomerID", strDummyName);
                customerFieldList.AddField("CustomerIDShown", strDummyName);
                customerFieldList.AddField("LastName", strDummyName);
                customer.Insert(m_programType, customerFieldList);

                FieldList heatingSystemFieldList = new FieldList();
                // The CustomerID is taken from the customer's list, which links the heating system
                // to the customer inserted just above.
                heatingSystemFieldList.AddField("CustomerID", customerFieldList.GetField("CustomerID"));
                heatingSystemFieldList.AddField("SystemID", strDummyName);
                heatingSystemFieldList.AddField("SystemIDShown", strDummyName);
                heatingSystemFieldList.AddField("Identifier", strDummyName);
                // F4 formats with four decimals in the current culture, e.g. 920.0000, or 920,0000
                // where the comma is the decimal separator.
                heatingSystemFieldList.AddField("AbsPressure", DEFAULT_ABS_PRESSURE.ToString("F4"));
                heatingSystemFieldList.AddField("OwnerAddress", "1");
                heatingSystem.Insert(heatingSystemFieldList);

                return heatingSystemFieldList.GetField("SystemID");
            }

        #endregion Public Methods

        #region Properties

            private string LocalizedDummyName
            {
                get
                {
                    string strDummyName
                        = Localize.GetText(m_rm, "Label.Noname.Text");

                    return strDummyName;
                }
            }

        #endregion
    }
}
