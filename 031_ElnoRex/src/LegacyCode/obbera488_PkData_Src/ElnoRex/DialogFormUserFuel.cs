/*
 * Lets the user derive combustion coefficients either from a gas mixture or from a solid fuel
 * analysis. For a gas, up to eleven rows each pick a component from a fixed table and give its
 * volume percent; for a solid fuel, the user enters elemental mass percentages and two heating
 * values. The constructor lays out both tab pages, wires every input to OnFuelChanged or
 * OnSolidChanged, and then runs both handlers once so that labels, results and the OK button start
 * out consistent. Each handler reads its own page and computes into the same private coefficient
 * fields. It then writes disabled result boxes laid out for device 330 or 350 and the chosen
 * country scheme, and enables OK only for usable input. Because both pages share these fields,
 * OnSelectedTabChanged reruns the visible page's handler, and the public properties return
 * whatever the last run left.
 */
using System;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using System.Drawing;
using Infragistics.Win.UltraWinTabs;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.Misc;
using SydaTia;
using Obbera.UI;
using Obbera.UI.Controls;

namespace ElnoRex
{
  /// <summary>
  /// Holds two independent calculators, one per tab page, that write into one shared set of
  /// coefficient fields. The public properties therefore expose the values of whichever page was
  /// computed last.
  /// </summary>
  public class UserFuelDialog : Form
  {

    /// <summary>
    /// Number of result label and text-box pairs on each page. The handlers address slots 0 to 11
    /// directly, so every layout assumes exactly twelve.
    /// </summary>
    private const int NUMBER_OF_FIELDS = 12;
    /// <summary>
    /// Number of component rows on the gas page. The sum box is placed below m_textPercents[10],
    /// which is the last row for this count.
    /// </summary>
    private const int MAX_FUELS = 11;
    private ResourceManager m_rm;
    private Panel m_panel;
    private UltraTabControl m_tabControl;
    private UltraTabPageControl m_tabPageGas;
    private UltraTabPageControl m_tabPageSolidFuel;
    /// <summary>
    /// Combo index 0 is the empty entry, and index k (k &gt;= 1) stands for fuels[k - 1], so the
    /// item order must follow the fuels table.
    /// </summary>
    private ComboBox[] m_comboFuels;
    private TTextBox[] m_textFormula;
    /// <summary>
    /// Volume percentages typed per row. A row whose combo is on the empty entry is forced to "0"
    /// and disabled by OnFuelChanged.
    /// </summary>
    private TTextBox[] m_textPercents;
    private TLabel[] m_labelResultsGas;
    private TTextBox[] m_textResultsGas;
    private TLabel[] m_labelResultsSolid;
    private TTextBox[] m_textResultsSolid;
    /// <summary>
    /// Shows the gas percent total with two decimals. Gas results are computed only when this total
    /// lies strictly between 99.99 and 100.0001.
    /// </summary>
    private TTextBox m_textSum;
    private TLabel m_labelRegionGas;
    private TComboBox m_comboCountryGas;
    private TLabel m_labelRegionSolid;
    private TComboBox m_comboCountrySolid;
    /// <summary>
    /// Ho and Hu pick whether the gas results use the mixture's upper (fHoHG) or lower (fHuHG)
    /// heating value as fHu. The solid page ignores them.
    /// </summary>
    private TRadioButton m_radioHo;
    private TRadioButton m_radioHu;
    /// <summary>
    /// Solid fuel inputs, addressed by the field keys given in the constructor; OnSolidChanged
    /// reads them back by the same keys.
    /// </summary>
    private TEntryMask m_entryMask;
    private TButtonX m_buttonOK;
    private TButtonX m_buttonCancel;

    /// <summary>
    /// Country scheme (D, GB or USA) that selects which result labels and values are shown. It is
    /// set in the constructor from the argument or the culture, then overwritten from the country
    /// combo of whichever handler runs.
    /// </summary>
    private TLossCoeffType m_lossCoeffType;
    /// <summary>
    /// Coefficients shared by both pages and returned by the properties. The gas handler sets all
    /// of them to NaN on invalid input. The solid handler leaves them unchanged on invalid input,
    /// except fH and fMH2O, which hold its parsed inputs.
    /// </summary>
    private Single fVLmin;
    private Single fVAGmin;
    private Single fHu;
    private Single fFBr;
    private Single fCO2max;
    private Single fSO2max;
    private Single fH2Omaxtr;
    private Single fA2;
    private Single fB;
    private Single fCwd;
    private Single fDqi;
    private Single fKgr;
    private Single fKnet;
    private Single fK1;
    private Single fQgr;
    private Single fQnet;
    private Single fX;
    /// <summary>
    /// Gas intermediates: fRho is the f-weighted Dichte sum, and fHoHG/fHuHG are the mixture
    /// heating values. fVCO2, fVSO2 and fVH2O are the weighted volumes. fH and fMH2O are also
    /// written by the solid handler with typed mass percentages.
    /// </summary>
    private Single fRho;
    private Single fC;
    private Single fH;
    private Single fMH2O;
    private Single fHoHG;
    private Single fHuHG;
    private Single fVCO2;
    private Single fVSO2;
    private Single fVH2O;
    /// <summary>
    /// Device number. Only 330 and 350 have label and result layouts, and only 350 enables the two
    /// country combos.
    /// </summary>
    private int m_iDevice;

    /// <summary>
    /// Component table for the gas page. Its order defines the combo items, so inserting or
    /// reordering entries shifts the meaning of every combo index. A leading "*" marks a name that
    /// is displayed through a resource lookup instead of as written.
    /// </summary>
    private FuelCoeff[] fuels = new FuelCoeff[]
    {
      new FuelCoeff("Helium", "He2", 4.0026f, 0f, 0f, 0.0006f, 1.0005f, 0f, 0f, 0f, 0f, 1),
      new FuelCoeff("Neon", "Ne", 20.1797f, 0f, 0f, 0.0006f, 1.0005f, 0f, 0f, 0f, 0f, 1),
      new FuelCoeff("Argon", "Ar", 39.948f, 0f, 0f, 0.0316f, 0.999f, 0f, 0f, 0f, 0f, 1),
      new FuelCoeff("*Nitrogen", "N2", 28.0135f, 0f, 0f, 0.0224f, 0.9995f, 0f, 0f, 0f, 0f, 1),
      new FuelCoeff("*Oxygen", "O2", 31.9988f, 0f, 0f, 0.0316f, 0.999f, 0f, 0f, 0f, 0f, 1),
      new FuelCoeff("*CarbonDioxide", "CO2", 44.01f, 0f, 0f, 0.0819f, 0.9933f, 0f, 1f, 0f, 0f, 0),
      new FuelCoeff("*SulfurDioxide", "SO2", 64.065f, 0f, 0f, 0.1549f, 0.976f, 0f, 0f, 0f, 1f, 0),
      new FuelCoeff("Methan", "CH4", 16.043f, 890.63f, 802.6f, 0.049f, 0.9976f, 2f, 1f, 2f, 0f, 0),
      new FuelCoeff("Acetylen", "C2H2", 26.038f, 1301.05f, 1257.03f, 0.0949f, 0.991f, 2.5f, 2f, 1f, 0f, 0),
      new FuelCoeff("Ethylen (Ethen)", "C2H4", 28.054f, 1411.18f, 1323.15f, 0.0866f, 0.9925f, 3f, 2f, 2f, 0f, 0),
      new FuelCoeff("Ethan", "C2H6", 30.07f, 1560.69f, 1428.64f, 0.1f, 0.99f, 3.5f, 2f, 3f, 0f, 0),
      new FuelCoeff("Propadien", "C3H4", 40.065f, 1943.11f, 1855.08f, 0.1414f, 0.98f, 4f, 3f, 2f, 0f, 0),
      new FuelCoeff("Propen", "C3H6", 42.081f, 2058.02f, 1925.97f, 0.1378f, 0.981f, 4.5f, 3f, 3f, 0f, 0),
      new FuelCoeff("Propan", "C3H8", 44.097f, 2219.17f, 2043.11f, 0.1453f, 0.9789f, 5f, 3f, 4f, 0f, 0),
      new FuelCoeff("1,2-Butadien", "C4H6", 54.092f, 2593.79f, 2461.74f, 0.2121f, 0.955f, 5.5f, 4f, 3f, 0f, 0),
      new FuelCoeff("1,3-Butadien", "C4H6", 54.092f, 2540.77f, 2408.72f, 0.1844f, 0.966f, 5.5f, 4f, 3f, 0f, 0),
      new FuelCoeff("1-Buten", "C4H8", 56.108f, 2716.82f, 2540.76f, 0.1871f, 0.965f, 6f, 4f, 4f, 0f, 0),
      new FuelCoeff("cis-2-Buten", "C4H8", 56.108f, 2710f, 2533.9f, 0.1975f, 0.961f, 6f, 4f, 4f, 0f, 0),
      new FuelCoeff("trans-2-Buten", "C4H8", 56.108f, 2706.4f, 2530.3f, 0.1975f, 0.961f, 6f, 4f, 4f, 0f, 0),
      new FuelCoeff("iso-Buten (2-Methylpropen)", "C4H8", 56.108f, 2700.2f, 2524.1f, 0.1871f, 0.965f, 6f, 4f, 4f, 0f, 0),
      new FuelCoeff("n-Butan", "C4H10", 58.123f, 2877.4f, 2657.32f, 0.2069f, 0.9572f, 6.5f, 4f, 5f, 0f, 0),
      new FuelCoeff("iso-Butan (2-Methylpropan)", "C4H10", 58.123f, 2868.2f, 2648.12f, 0.2049f, 0.958f, 6.5f, 4f, 5f, 0f, 0),
      new FuelCoeff("Cyclopentan", "C5H10", 70.134f, 3319.59f, 3099.51f, 0.255f, 0.935f, 7.5f, 5f, 5f, 0f, 0),
      new FuelCoeff("1-Penten", "C5H12", 70.134f, 3375.42f, 3155.34f, 0.249f, 0.938f, 8f, 5f, 6f, 0f, 0),
      new FuelCoeff("n-Pentan", "C5H12", 72.15f, 3535.77f, 3271.67f, 0.2864f, 0.918f, 8f, 5f, 6f, 0f, 0),
      new FuelCoeff("iso-Pentan (2-Methylbutan)", "C5H12", 72.15f, 3528.83f, 3264.73f, 0.251f, 0.937f, 8f, 5f, 6f, 0f, 0),
      new FuelCoeff("Neopentan (2,2-Dimethylpropan)", "C5H12", 72.15f, 3514.61f, 3250.51f, 0.2387f, 0.943f, 8f, 5f, 6f, 0f, 0),
      new FuelCoeff("Methylcyclopentan", "C6H12", 84.161f, 3969.44f, 3705.34f, 0.313f, 0.902f, 9f, 6f, 6f, 0f, 0),
      new FuelCoeff("Cyclohexane", "C6H12", 84.161f, 3952.96f, 3688.86f, 0.3209f, 0.897f, 9f, 6f, 6f, 0f, 0),
      new FuelCoeff("n-Hexane", "C6H14", 86.177f, 4194.95f, 3886.84f, 0.3286f, 0.892f, 9.5f, 6f, 7f, 0f, 0),
      new FuelCoeff("2-Methylpentane", "C6H14", 86.177f, 4187.32f, 3879.21f, 0.3194f, 0.898f, 9.5f, 6f, 7f, 0f, 0),
      new FuelCoeff("3-Methylpentane", "C6H14", 86.177f, 4189.9f, 3881.79f, 0.3194f, 0.898f, 9.5f, 6f, 7f, 0f, 0),
      new FuelCoeff("2,2-Dimethylbutane", "C6H14", 86.177f, 4177.52f, 3869.41f, 0.2898f, 0.916f, 9.5f, 6f, 7f, 0f, 0),
      new FuelCoeff("2,3-Dimethylbutane", "C6H14", 86.177f, 4185.28f, 3877.17f, 0.3f, 0.91f, 9.5f, 6f, 7f, 0f, 0),
      new FuelCoeff("Ethylcyclopentane", "C7H14", 98.188f, 4628.47f, 4320.36f, 0.3987f, 0.841f, 10.5f, 7f, 7f, 0f, 0),
      new FuelCoeff("Methylcyclohexane", "C7H14", 98.188f, 4600.64f, 4292.53f, 0.3808f, 0.855f, 10.5f, 7f, 7f, 0f, 0),
      new FuelCoeff("n-Heptane", "C7H16", 100.204f, 4853.43f, 4501.3f, 0.4123f, 0.83f, 11f, 7f, 8f, 0f, 0),
      new FuelCoeff("Ethylcyclohexane", "C8H16", 112.215f, 5263.05f, 4910.92f, 0.4796f, 0.77f, 12f, 8f, 8f, 0f, 0),
      new FuelCoeff("n-Octane", "C8H18", 114.231f, 5511.8f, 5115.66f, 0.5079f, 0.742f, 12.5f, 8f, 9f, 0f, 0),
      new FuelCoeff("n-Nonane", "C9H20", 128.258f, 6171.15f, 5730.99f, 0.6221f, 0.613f, 14f, 9f, 10f, 0f, 0),
      new FuelCoeff("n-Decane", "C10H22", 142.285f, 6829.77f, 6345.59f, 0.7523f, 0.434f, 15.5f, 10f, 11f, 0f, 0),
      new FuelCoeff("*Benzene", "C6H6", 78.114f, 3301.43f, 3169.38f, 0.3017f, 0.909f, 7.5f, 6f, 3f, 0f, 0),
      new FuelCoeff("*Toluene", "C7H8", 92.141f, 3947.89f, 3771.83f, 0.3886f, 0.849f, 9f, 7f, 4f, 0f, 0),
      new FuelCoeff("Ethylbenzene", "C8H10", 106.167f, 4607.15f, 4387.07f, 0.4858f, 0.764f, 10.5f, 8f, 5f, 0f, 0),
      new FuelCoeff("o-Xylol", "C8H10", 106.167f, 4596.31f, 4376.23f, 0.5128f, 0.737f, 10.5f, 8f, 5f, 0f, 0),
      new FuelCoeff("Methanol", "CH4O", 32.042f, 764.09f, 676.06f, 0.4764f, 0.773f, 1.5f, 1f, 2f, 0f, 0),
      new FuelCoeff("Methylmercaptan (Methanthiol)", "CH4S", 48.109f, 1239.39f, 1151.36f, 0.1673f, 0.972f, 3f, 1f, 2f, 1f, 0),
      new FuelCoeff("*Hydrogen", "H2", 2.0159f, 285.83f, 241.81f, -0.004f, 1.0006f, 0.5f, 0f, 1f, 0f, 0),
      new FuelCoeff("*Water", "H2O", 18.0153f, 44.016f, 0f, 0.2646f, 0.93f, 0f, 0f, 1f, 0f, 0),
      new FuelCoeff("Dihydrogensulfid", "H2S", 34.082f, 562.01f, 517.99f, 0.1f, 0.99f, 1.5f, 0f, 1f, 1f, 0),
      new FuelCoeff("*Ammonia", "NH3", 17.0306f, 382.81f, 316.79f, 0.1225f, 0.985f, 1.75f, 0f, 1.5f, 0f, 0),
      new FuelCoeff("*HydrogenCyanide", "HCN", 27.026f, 671.5f, 649.5f, 0.3362f, 0.887f, 2.25f, 1f, 0.5f, 0f, 0),
      new FuelCoeff("*CarbonMonoxide", "CO", 28.01f, 282.98f, 282.98f, 0.0265f, 0.9993f, 0.5f, 1f, 0f, 0f, 0),
      new FuelCoeff("*Carbonylsulfid", "COS", 60.076f, 548.23f, 548.23f, 0.1225f, 0.985f, 1.5f, 1f, 0f, 1f, 0),
      new FuelCoeff("*CarbonDiSulfid", "CS2", 76.143f, 1104.49f, 1104.49f, 0.2145f, 0.954f, 3f, 1f, 0f, 2f, 0)
    };

    /// <summary>
    /// iDevice selects the result layout. A lossCoeff of None means the scheme is taken from the
    /// current culture instead.
    /// </summary>
    public UserFuelDialog(int iDevice, TLossCoeffType lossCoeff)
    {
      if (lossCoeff == TLossCoeffType.None)
      {//country
        // LCID 1033 selects USA, 2057 selects GB, and every other culture falls back to D.
        switch (System.Globalization.CultureInfo.CurrentCulture.LCID)
        {
          case 1033:
            this.m_lossCoeffType = TLossCoeffType.USA;
            break;
          case 2057:
            this.m_lossCoeffType = TLossCoeffType.GB;
            break;
          default:
            this.m_lossCoeffType = TLossCoeffType.D;
            break;
        }
      }
      else
      {
        this.m_lossCoeffType = lossCoeff;
      }

      this.m_iDevice = iDevice;

      // Captions, the form icon and the starred fuel names are all read from this resource set.
      this.m_rm = new ResourceManager("ElnoRex.ElnoRex", this.GetType().Assembly);

      // Layout is suspended while the many controls are added and positioned. It is resumed once
      // before the form size is computed from the final control bounds.
      this.SuspendLayout();

      // Gives the form the Office 2007 rounded, sizable frame by docking the manager into the
      // form; no toolbars are added to it.
      UltraToolbarsManager theToolbarsManager = new UltraToolbarsManager();
      theToolbarsManager.Office2007UICompatibility = true;
      theToolbarsManager.FormDisplayStyle = Infragistics.Win.UltraWinToolbars.FormDisplayStyle.RoundedSizable;
      theToolbarsManager.DockWithinContainer = this;

      FormBorderStyle = FormBorderStyle.FixedDialog;
      Icon = (Icon)this.m_rm.GetObject("ObberaIcon");
      MaximizeBox = false;
      MinimizeBox = false;
      ShowInTaskbar = false;
      this.Location = new Point(0, 0);
      StartPosition = FormStartPosition.CenterParent;
      this.Text = Localize.GetText(m_rm, "Header.FuelCoeffDialog.Text");
      this.BackColor = UIDefaults.BackColor;

      this.m_panel = new Panel();
      this.m_panel.BackColor = Color.Transparent;
      this.m_panel.Dock = DockStyle.Fill;
      this.Controls.Add(this.m_panel);

      // tab control
      this.m_tabControl = new UltraTabControl();
      this.m_tabControl.ViewStyle = ViewStyle.Office2007;
      this.m_tabControl.TabLayoutStyle = TabLayoutStyle.SingleRowSizeToFit;
      this.m_panel.Controls.Add(this.m_tabControl);
      this.m_tabControl.Left = 10;
      this.m_tabControl.Top = 10;
      // will be adapted to content later
      this.m_tabControl.Height = 500;
      this.m_tabControl.Width = 700;

      // Special tab page "Gas"
      this.m_tabPageGas = UTTabPage.AddPage(m_rm, this.m_tabControl, "Tab.Gas.Text", String.Empty);

      this.m_comboFuels = new ComboBox[MAX_FUELS];
      this.m_textFormula = new TTextBox[MAX_FUELS];
      this.m_textPercents = new TTextBox[MAX_FUELS];
      // Builds one row per possible component: a fuel combo, a disabled formula box, a
      // float-masked percent box and a "%" label.
      for (int i = 0; i < MAX_FUELS; i++)
      {
        this.m_comboFuels[i] = new ComboBox();
        this.m_textFormula[i] = new TTextBox();
        this.m_textPercents[i] = new TTextBox();

        this.m_comboFuels[i].Left = 10;
        this.m_comboFuels[i].Width = 200;
        // m_textPercents[0] is created just above in the first pass, so its default height plus 5
        // pixels serves as the row pitch. Row 0 starts at 10 and row i at 10 + i * pitch.
        this.m_comboFuels[i].Top = 10 + (this.m_textPercents[0].Height + 5) * i;
        this.m_comboFuels[i].DropDownStyle = ComboBoxStyle.DropDownList;
        this.m_comboFuels[i].FlatStyle = FlatStyle.System;
        // The empty first item means "no component", and the table names follow in table order.
        this.m_comboFuels[i].Items.Add(String.Empty);
        for (int j = 0; j < this.fuels.Length; j++)
        {
          String name = this.fuels[j].Name;
          if (name.StartsWith(@"*"))
          {
            // A starred name is looked up by resource key with the star removed. For example,
            // "*Nitrogen" reads "Fuel.Nitrogen.Text", while unstarred names such as "Methan"
            // appear as written.
            name = Localize.GetText(this.m_rm, "Fuel." + name.Substring(1) + ".Text");
          }
          this.m_comboFuels[i].Items.Add(name);
        }
        // The default selection is set before the handler is attached, so no OnFuelChanged run
        // happens while the rest of the dialog is still unbuilt. The percent text "0" below is set
        // before its handler for the same reason.
        this.m_comboFuels[i].SelectedIndex = 0;
        this.m_comboFuels[i].SelectedIndexChanged += new System.EventHandler(this.OnFuelChanged);

        this.m_textFormula[i].Left = this.m_comboFuels[i].Right + 15;
        this.m_textFormula[i].Width = 50;
        this.m_textFormula[i].Top = this.m_comboFuels[i].Top;
        this.m_textFormula[i].Enabled = false;

        this.m_textPercents[i].Left = this.m_textFormula[i].Right + 15;
        this.m_textPercents[i].Width = 50;
        this.m_textPercents[i].Top = this.m_comboFuels[i].Top;
        this.m_textPercents[i].Masked = TTextBox.Mask.Float;
        this.m_textPercents[i].Text = "0";
        // Every edit of a percentage reruns the complete gas calculation.
        this.m_textPercents[i].TextChanged += new EventHandler(OnFuelChanged);

        TLabel label = new TLabel("%", m_textPercents[i].Right + 2, m_textPercents[i].Top + 2);


        this.m_tabPageGas.Controls.Add(this.m_comboFuels[i]);
        this.m_tabPageGas.Controls.Add(this.m_textFormula[i]);
        this.m_tabPageGas.Controls.Add(this.m_textPercents[i]);
        this.m_tabPageGas.Controls.Add(label);
      }

      this.m_textSum = new TTextBox();
      this.m_textSum.Left = this.m_textPercents[0].Left;
      // Placed under the last component row, in the percent column.
      this.m_textSum.Top = this.m_textPercents[10].Bottom + 10;
      this.m_textSum.Width = this.m_textPercents[0].Width;
      this.m_textSum.Enabled = false;
      this.m_tabPageGas.Controls.Add(this.m_textSum);

      Label labelSum = new TLabel(Localize.GetText(this.m_rm, "Label.Sum.Text"), this.m_comboFuels[0].Left, this.m_textSum.Top + 2);
      this.m_tabPageGas.Controls.Add(labelSum);

      Label labelPercentSum = new TLabel("%", this.m_textSum.Right + 2, this.m_textSum.Top + 2);
      this.m_tabPageGas.Controls.Add(labelPercentSum);

      this.m_radioHo = new TRadioButton();
      this.m_radioHo.Width = 200;
      this.m_radioHo.Left = this.m_comboFuels[0].Left;
      this.m_radioHo.Top = this.m_textSum.Bottom + 10;
      this.m_radioHo.Text = Localize.GetText(this.m_rm, "Radio.UpperHeatingValue.Text");
      this.m_tabPageGas.Controls.Add(this.m_radioHo);

      this.m_radioHu = new TRadioButton();
      this.m_radioHu.Width = 200;
      this.m_radioHu.Left = this.m_comboFuels[0].Left;
      this.m_radioHu.Top = this.m_radioHo.Bottom + 2;
      this.m_radioHu.Text = Localize.GetText(this.m_rm, "Radio.HeatingValue.Text");
      this.m_tabPageGas.Controls.Add(this.m_radioHu);

      // Ho is checked before either CheckedChanged handler is attached, so construction raises no
      // recalculation. Afterwards both radios trigger OnFuelChanged, which only tests
      // m_radioHu.Checked.
      this.m_radioHo.Checked = true;
      this.m_radioHo.CheckedChanged += new EventHandler(OnFuelChanged);
      this.m_radioHu.CheckedChanged += new EventHandler(OnFuelChanged);

      this.m_comboCountryGas = new TComboBox();
      this.m_comboCountryGas.DropDownStyle = ComboBoxStyle.DropDownList;
      // Shares the row of the Ho radio; its Left is set only after the result column exists.
      this.m_comboCountryGas.Top = this.m_radioHo.Top;
      this.m_comboCountryGas.Width = 100;
      this.m_comboCountryGas.Items.Add("D");
      this.m_comboCountryGas.Items.Add("GB");
      this.m_comboCountryGas.Items.Add("USA");
      // Only D, GB and USA have combo entries. Any other scheme leaves SelectedIndex at -1, and
      // the handlers then keep m_lossCoeffType unchanged.
      if (m_lossCoeffType == TLossCoeffType.D)
      {
        this.m_comboCountryGas.SelectedIndex = 0;
      }

      if (m_lossCoeffType == TLossCoeffType.GB)
      {
        this.m_comboCountryGas.SelectedIndex = 1;
      }

      if (m_lossCoeffType == TLossCoeffType.USA)
      {
        this.m_comboCountryGas.SelectedIndex = 2;
      }

      // test350
      if (m_iDevice != 350)
      {
        // The country can be changed only on device 350. Other devices keep the scheme chosen in
        // the constructor.
        this.m_comboCountryGas.Enabled = false;
      }
      
      // Attached after the initial selection, like the fuel combos, so setting it raised no early
      // recalculation.
      this.m_comboCountryGas.SelectedIndexChanged += new EventHandler(OnFuelChanged);
      this.m_tabPageGas.Controls.Add(this.m_comboCountryGas);

      this.m_labelRegionGas = new TLabel();
      this.m_labelRegionGas.Text = Localize.GetText(this.m_rm, "Label.CoeffRegion.Text");
      this.m_tabPageGas.Controls.Add(this.m_labelRegionGas);

      // Special tab page "Solid"
      this.m_tabPageSolidFuel = Obbera.UI.Controls.UTTabPage.AddPage(this.m_rm, this.m_tabControl, "Tab.Solid.Text", String.Empty);

      // The keys given here ("Carbon", "Hydrogen", ...) must match the names OnSolidChanged passes
      // to GetField.
      this.m_entryMask = new TEntryMask();
      this.m_entryMask.Left = 10;
      this.m_entryMask.Top = 10;
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Carbon.Text"), "Carbon", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Hydrogen.Text"), "Hydrogen", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Sulfur.Text"), "Sulfur", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Nitrogen.Text"), "Nitrogen", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Oxygen.Text"), "Oxygen", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Ash.Text"), "Ash", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.Water.Text"), "Water", 50, 50, TEntryMaskFilter.Float, false, "MassPercent", 150);
      // Inerts is derived rather than typed in: OnSolidChanged writes 100 minus the seven entries
      // back into this line with one decimal.
      this.m_entryMask.AddLineText(Localize.GetText(this.m_rm, "Label.Inerts.Text"), "Inerts", 50, 50, TEntryMaskFilter.Numeric, false);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.HeatingValue.Text"), "HeatingValue", 50, 50, TEntryMaskFilter.Float, false, "UnitHeatingValue", 150);
      this.m_entryMask.AddLineTextLabel(Localize.GetText(this.m_rm, "Label.UpperHeatingValue.Text"), "UpperHeatingValue", 50, 50, TEntryMaskFilter.Float, false, "UnitHeatingValue", 150);

      this.m_tabPageSolidFuel.Controls.Add(this.m_entryMask);

      // Supplies texts for the keys "MassPercent" and "UnitHeatingValue". These are the same keys
      // given as the last-but-one argument of the AddLineTextLabel lines above.
      FieldList fieldList = new FieldList();

      fieldList.AddField("MassPercent", Localize.GetText(this.m_rm, "Label.MassPercent.Text"));
      fieldList.AddField("UnitHeatingValue", "kJ/kg");

      this.m_entryMask.Fill(fieldList);


      this.m_comboCountrySolid = new TComboBox();
      this.m_comboCountrySolid.DropDownStyle = ComboBoxStyle.DropDownList;
      this.m_comboCountrySolid.Items.Add("D");
      this.m_comboCountrySolid.Items.Add("GB");
      this.m_comboCountrySolid.Items.Add("USA");
      if (m_lossCoeffType == TLossCoeffType.D)
      {
        this.m_comboCountrySolid.SelectedIndex = 0;
      }

      if (m_lossCoeffType == TLossCoeffType.GB)
      {
        this.m_comboCountrySolid.SelectedIndex = 1;
      }

      if (m_lossCoeffType == TLossCoeffType.USA)
      {
        this.m_comboCountrySolid.SelectedIndex = 2;
      }

      // test350
      if (m_iDevice != 350)
      {
        this.m_comboCountrySolid.Enabled = false;
      }
      // The solid page uses its own country combo and handler. A tab switch can therefore change
      // m_lossCoeffType when the two combos differ.
      this.m_tabPageSolidFuel.Controls.Add(this.m_comboCountrySolid);
      this.m_comboCountrySolid.SelectedIndexChanged += new System.EventHandler(this.OnSolidChanged);

      this.m_labelRegionSolid = new TLabel();
      // Reuses the gas label's localized text instead of loading it again.
      this.m_labelRegionSolid.Text = this.m_labelRegionGas.Text;
      this.m_tabPageSolidFuel.Controls.Add(this.m_labelRegionSolid);

      // labels and textboxes for results

      this.m_labelResultsGas = new TLabel[NUMBER_OF_FIELDS];
      this.m_textResultsGas = new TTextBox[NUMBER_OF_FIELDS];
      this.m_labelResultsSolid = new TLabel[NUMBER_OF_FIELDS];
      this.m_textResultsSolid = new TTextBox[NUMBER_OF_FIELDS];

      // The result column starts 30 pixels right of the gas "%" sum label. Labels sit at left with
      // a width of 70, and text boxes sit 75 pixels further right at left2.
      int left = labelPercentSum.Right + 30;
      int left2 = left + 75;

      // Creates matching result rows on both pages. The solid controls copy the gas bounds, so
      // both pages line up and share the single sizing pass below.
      for (int i = 0; i < NUMBER_OF_FIELDS; i++)
      {
        this.m_labelResultsGas[i] = new TLabel();
        this.m_labelResultsGas[i].AutoSize = false;
        this.m_labelResultsGas[i].Width = 70;
        this.m_labelResultsGas[i].Left = left;
        this.m_labelResultsGas[i].Top = NUMBER_OF_FIELDS + (this.m_textPercents[0].Height + 5) * i;
        this.m_labelResultsGas[i].TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        this.m_textResultsGas[i] = new TTextBox();
        // Results are display-only; only the handlers write them.
        this.m_textResultsGas[i].Enabled = false;
        this.m_textResultsGas[i].Width = 100;
        this.m_textResultsGas[i].Left = left2;
        this.m_textResultsGas[i].Top = 10 + (this.m_textPercents[0].Height + 5) * i;

        this.m_labelResultsSolid[i] = new TLabel();
        this.m_labelResultsSolid[i].AutoSize = false;
        this.m_labelResultsSolid[i].Bounds = this.m_labelResultsGas[i].Bounds;
        this.m_labelResultsSolid[i].TextAlign = System.Drawing.ContentAlignment.MiddleRight;

        this.m_textResultsSolid[i] = new TTextBox();
        this.m_textResultsSolid[i].Enabled = false;
        this.m_textResultsSolid[i].Bounds = this.m_textResultsGas[i].Bounds;
        this.m_textResultsSolid[i].Top = 10 + (this.m_textPercents[0].Height + 5) * i;

        this.m_tabPageGas.Controls.Add(this.m_labelResultsGas[i]);
        this.m_tabPageGas.Controls.Add(this.m_textResultsGas[i]);
        this.m_tabPageSolidFuel.Controls.Add(this.m_labelResultsSolid[i]);
        this.m_tabPageSolidFuel.Controls.Add(this.m_textResultsSolid[i]);
      }

      // The country combos align with the result text boxes, and the region labels sit 5 pixels to
      // their left in the same row.
      this.m_comboCountryGas.Left = this.m_textResultsGas[0].Left;
      this.m_comboCountrySolid.Bounds = this.m_comboCountryGas.Bounds;

      this.m_labelRegionGas.Left = this.m_comboCountryGas.Left - this.m_labelRegionGas.Width - 5;
      this.m_labelRegionGas.Top = this.m_comboCountryGas.Top + 2;
      this.m_labelRegionSolid.Bounds = this.m_labelRegionGas.Bounds;

      // The tab control is sized from its content: the height reaches 45 pixels below the Hu
      // radio, and the width reaches 15 pixels past the result boxes.
      this.m_tabControl.Height = this.m_radioHu.Bottom + 45;
      this.m_tabControl.Width = this.m_textResultsGas[0].Right + 15;

      this.m_buttonOK = new TButtonX(m_rm, "OK");
      this.m_buttonOK.Left = 10;
      // The buttons are placed under the tab control, so the tab size must be final before this
      // point.
      this.m_buttonOK.Top = this.m_tabControl.Bottom + 15;
      this.m_buttonOK.Click += new System.EventHandler(this.OnButtonOK);
      this.m_panel.Controls.Add(this.m_buttonOK);

      this.m_buttonCancel = new TButtonX(m_rm, "Cancel");
      this.m_buttonCancel.Left = this.m_buttonOK.Right + 15;
      this.m_buttonCancel.Top = this.m_buttonOK.Top;
      this.m_buttonCancel.Click += new System.EventHandler(this.OnButtonCancel);
      this.m_panel.Controls.Add(this.m_buttonCancel);

      this.ResumeLayout();

      // Enter and Escape map to OK and Cancel.
      this.AcceptButton = this.m_buttonOK;
      this.CancelButton = this.m_buttonCancel;
      // The form size follows the buttons and tab control plus a margin scaled by
      // UIDefaults.ScaleFactor.
      this.Height = m_buttonOK.Bottom + (int)(40 * UIDefaults.ScaleFactor);
      this.Width = m_tabControl.Right + (int)(16 * UIDefaults.ScaleFactor);
      // These handlers are attached only now because the two calculations touch controls of both
      // pages and the OK button, all of which exist from here on.
      this.m_entryMask.TextChanged += new EventHandler(OnSolidChanged);
      this.m_tabControl.SelectedTabChanged += new SelectedTabChangedEventHandler(this.OnSelectedTabChanged);

      // An initial run of both calculations fills the result labels and sets the OK state.
      // OnSolidChanged runs last, so until the tab changes, its validity decides whether OK is
      // enabled.
      this.OnFuelChanged(this, EventArgs.Empty);
      this.OnSolidChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Closes with DialogResult.OK. The computed coefficients stay in the fields for the properties
    /// to return.
    /// </summary>
    private void OnButtonOK(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
      this.Close();
    }

    /// <summary>
    /// Closes with DialogResult.Cancel and leaves the fields as the last handler run set them.
    /// </summary>
    private void OnButtonCancel(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
      this.Close();
    }

    /// <summary>
    /// Reads or replaces the scheme. A value set here does not update either country combo, and it
    /// is replaced by the combo selection the next time either handler runs.
    /// </summary>
    public TLossCoeffType TLossCoeffType
    {
      get{
        return m_lossCoeffType;
      }

      set {
        this.m_lossCoeffType = value;
      }
    }

    /// <summary>
    /// 100 * CO2 volume / fVAGmin (gas) or 100 * CO2 / Vf (solid), from the last handler run. It is
    /// NaN after an invalid gas total.
    /// </summary>
    public Single CO2max
    {
      get
      {
        return this.fCO2max;
      }
    }

    public Single SO2max
    {
      get
      {
        return this.fSO2max;
      }
    }

    /// <summary>
    /// Gas: the f-weighted VAGtr sum. Solid: Vf, the summed components without water.
    /// </summary>
    public Single VAGmin
    {
      get
      {
        return this.fVAGmin;
      }
    }

    /// <summary>
    /// Gas: fHuHG or fHoHG depending on the radio. Solid: the typed lower heating value divided by
    /// 1000.
    /// </summary>
    public Single Hu
    {
      get
      {
        return this.fHu;
      }
    }

    /// <summary>
    /// Gas: the f-weighted VLMin sum. Solid: 100 * Omin / 21.
    /// </summary>
    public Single VLmin
    {
      get
      {
        return this.fVLmin;
      }
    }

    /// <summary>
    /// fVAGmin / fHu on both pages. The solid page writes it as 1000 * Vf / heatingValue, which is
    /// the same ratio.
    /// </summary>
    public Single FBr
    {
      get
      {
        return this.fFBr;
      }
    }

    public Single H2Omaxtr
    {
      get
      {
        return this.fH2Omaxtr;
      }
    }

    public Single A2
    {
      get
      {
        return this.fA2;
      }
    }

    public Single B
    {
      get
      {
        return this.fB;
      }
    }

    public Single Cwd
    {
      get
      {
        return this.fCwd;
      }
    }

    /// <summary>
    /// fVAGmin * fCO2max * 12.634 / fHu, with the same formula on both pages.
    /// </summary>
    public Single Dqi
    {
      get
      {
        return this.fDqi;
      }
    }

    /// <summary>
    /// Always 0. The 330 layout with the D scheme shows 0.00 in the C1 and C2 slots to match.
    /// </summary>
    public Single C1
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// Always 0, like C1.
    /// </summary>
    public Single C2
    {
      get
      {
        return 0;
      }
    }

    /// <summary>
    /// Gas: 255 * fC / fHoHG * fRho / 1000. Solid: 255 * carbon / upper heating value in kJ/kg.
    /// </summary>
    public Single Kgr
    {
      get
      {
        return this.fKgr;
      }
    }

    public Single Knet
    {
      get
      {
        return this.fKnet;
      }
    }

    public Single K1
    {
      get
      {
        return this.fK1;
      }
    }

    public Single Qgr
    {
      get
      {
        return this.fQgr;
      }
    }

    public Single Qnet
    {
      get
      {
        return this.fQnet;
      }
    }

    /// <summary>
    /// 9 * H + MH2O on both pages, so its meaning follows what H and MH2O hold: typed mass
    /// percentages for a solid, density-normalized sums for a gas.
    /// </summary>
    public Single X
    {
      get
      {
        return this.fX;
      }
    }

    /// <summary>
    /// Gas: the hydrogen sum divided by fRho. Solid: the typed hydrogen mass percent.
    /// </summary>
    public Single H
    {
      get
      {
        return this.fH;
      }
    }

    /// <summary>
    /// Gas: set only by a table entry with VH2O 1 and no VO2 or VCO2, divided by fRho. Solid: the
    /// typed water mass percent.
    /// </summary>
    public Single MH2O
    {
      get
      {
        return this.fMH2O;
      }
    }

    /// <summary>
    /// Recomputes every gas result on any change of a component, percentage, heating-value radio or
    /// gas country. Accumulators are reset on each run, so the result does not depend on the order
    /// of edits.
    /// </summary>
    private void OnFuelChanged(object sender, EventArgs e)
    {
      // The gas country combo overrides the scheme; an index of -1 leaves it as it was.
      if (this.m_comboCountryGas.SelectedIndex == 0)
      {
        this.m_lossCoeffType = TLossCoeffType.D;
      }

      if (this.m_comboCountryGas.SelectedIndex == 1)
      {
        this.m_lossCoeffType = TLossCoeffType.GB;
      }

      if (this.m_comboCountryGas.SelectedIndex == 2)
      {
        this.m_lossCoeffType = TLossCoeffType.USA;
      }

      // adapt labels
      switch (this.m_iDevice)
      {
        // Device 330 shows all twelve slots; the scheme only decides the meaning of slots 5 to 10.
        case 330:
          this.m_labelResultsGas[0].Text = "CO2 max";
          this.m_labelResultsGas[1].Text = "V AG,min";
          this.m_labelResultsGas[2].Text = "Hu";
          this.m_labelResultsGas[3].Text = "V Lmin";
          this.m_labelResultsGas[4].Text = "H2O max";
          switch (this.m_lossCoeffType)
          {
            case TLossCoeffType.USA:
            case TLossCoeffType.GB:
              this.m_labelResultsGas[5].Text = "K Gr";
              this.m_labelResultsGas[6].Text = "K net";
              this.m_labelResultsGas[7].Text = "K1";
              this.m_labelResultsGas[8].Text = "Q Gr";
              this.m_labelResultsGas[9].Text = "Q net";
              this.m_labelResultsGas[10].Text = "X";
              this.m_labelResultsGas[11].Text = "SO2 max";
              break;

            default:
              this.m_labelResultsGas[5].Text = "A2";
              this.m_labelResultsGas[6].Text = "B";
              this.m_labelResultsGas[7].Text = "C WD";
              this.m_labelResultsGas[8].Text = "C1";
              this.m_labelResultsGas[9].Text = "C2";
              this.m_labelResultsGas[10].Text = "D qi";
              this.m_labelResultsGas[11].Text = "SO2 max";
              break;
          }
          break;

        // Device 350 shows slots 0 to 5 under D and 0 to 10 under GB/USA. Text boxes are shown or
        // hidden here because the scheme can change while the dialog is open.
        case 350:
          this.m_labelResultsGas[0].Text = "CO2 max";
          this.m_labelResultsGas[1].Text = "FBr";
          switch (this.m_lossCoeffType)
          {
            case TLossCoeffType.USA:
            case TLossCoeffType.GB:
              this.m_labelResultsGas[2].Text = "Kgr";
              this.m_labelResultsGas[3].Text = "Knet";
              this.m_labelResultsGas[4].Text = "H2O max";
              this.m_labelResultsGas[5].Text = "VLmin";
              this.m_labelResultsGas[6].Text = "Qgr";
              this.m_labelResultsGas[7].Text = "Qnet";
              this.m_labelResultsGas[8].Text = "K1";
              this.m_labelResultsGas[9].Text = "H";
              this.m_labelResultsGas[10].Text = "MH2O";
              // hide results
              this.m_labelResultsGas[11].Text = String.Empty;
              // Brings back boxes 6 to 10 that a previous run under the D scheme hid.
              this.m_textResultsGas[6].Show();
              this.m_textResultsGas[7].Show();
              this.m_textResultsGas[8].Show();
              this.m_textResultsGas[9].Show();
              this.m_textResultsGas[10].Show();
              this.m_textResultsGas[11].Hide();
              break;

            default:
              this.m_labelResultsGas[2].Text = "A2";
              this.m_labelResultsGas[3].Text = "B";
              this.m_labelResultsGas[4].Text = "H2O max";
              this.m_labelResultsGas[5].Text = "VLmin";
              // hide results
              this.m_labelResultsGas[6].Text = String.Empty;
              this.m_labelResultsGas[7].Text = String.Empty;
              this.m_labelResultsGas[8].Text = String.Empty;
              this.m_labelResultsGas[9].Text = String.Empty;
              this.m_labelResultsGas[10].Text = String.Empty;
              this.m_labelResultsGas[11].Text = String.Empty;
              this.m_textResultsGas[6].Hide();
              this.m_textResultsGas[7].Hide();
              this.m_textResultsGas[8].Hide();
              this.m_textResultsGas[9].Hide();
              this.m_textResultsGas[10].Hide();
              this.m_textResultsGas[11].Hide();
              break;
          }
          break;
      }

      // Syncs each row with its combo. An empty selection zeros and locks the percentage so it
      // cannot count in the sum. A fuel selection unlocks it and shows that entry's formula.
      for (int i = 0; i < MAX_FUELS; i++)
      {
        if (this.m_comboFuels[i].SelectedIndex == 0)
        {
          this.m_textPercents[i].Text = "0";
          this.m_textPercents[i].Enabled = false;
          this.m_textFormula[i].Text = String.Empty;
        }
        else
        {
          this.m_textPercents[i].Enabled = true;
          // SelectedIndex - 1 undoes the offset of the empty first item.
          this.m_textFormula[i].Text = this.fuels[this.m_comboFuels[i].SelectedIndex - 1].Formula;
        }
      }

      // sum-up
      Single sum = 0;
      // The total includes every row. Empty rows were just forced to "0", so only rows with a fuel
      // can change it.
      for (int i = 0; i < MAX_FUELS; i++)
      {
        Single val = 0;
        try
        {
          // Empty or unparsable text throws here and is treated as 0, so one bad box does not stop
          // the calculation.
          val = System.Convert.ToSingle(this.m_textPercents[i].Text);
        }
        catch
        {
        }
        sum += val;
      }
      this.m_textSum.Text = sum.ToString("F2");


      // Accepts totals within about 0.01 of 100. For example, rows of 60 and 40 give 100.00 and
      // are computed, while 99.9 or 100.5 clear the results and disable OK.
      if (sum > 99.99f && sum < 100.0001f)
      {
        // The loop below only adds to these, so each run starts them from zero.
        this.fVLmin = 0;
        this.fVAGmin = 0;
        this.fHoHG = 0;
        this.fHuHG = 0;
        this.fVCO2 = 0;
        this.fVSO2 = 0;
        this.fVH2O = 0;
        this.fRho = 0;
        this.fC = 0;
        this.fH = 0;
        this.fMH2O = 0;
        // Walks the table rather than the rows, adding up every row that picked the same entry.
        // For example, two Methan rows at 60 and 40 act as one entry with f = 100.
        for (int i = 0; i < this.fuels.Length; i++)
        {
          Single f = 0;
          for (int j = 0; j < MAX_FUELS; j++)
          {
            // Combo index i + 1 is table entry i because of the empty first item.
            if (this.m_comboFuels[j].SelectedIndex == i + 1)
            {
              try
              {
                f += System.Convert.ToSingle(this.m_textPercents[j].Text);
              }
              catch
              {
              }
            }
          }
          // Entries that no row selected, or whose rows total 0, contribute nothing.
          if (f != 0)
          {
            // Each table value is weighted by f / 100, so an entry at 60 % adds 0.6 times its
            // value.
            this.fVLmin += f * this.fuels[i].VLMin / 100;
            this.fVAGmin += f * this.fuels[i].VAGtr / 100;
            this.fHoHG += f * this.fuels[i].Hov / 100;
            this.fHuHG += f * this.fuels[i].Huv / 100;
            // These three volumes get the fixed factors 0.9933, 0.976 and 0.930 written here, not
            // values read from the table.
            this.fVCO2 += f * this.fuels[i].VCO2 / 100 * (Single)0.9933;
            this.fVSO2 += f * this.fuels[i].VSO2 / 100 * (Single)0.976;
            this.fVH2O += f * this.fuels[i].VH2O / 100 * (Single)0.930;
            this.fRho += f * this.fuels[i].Dichte / 100;
            // fC and fH add f * Dichte scaled by VCO2 or 2 * VH2O over M, times 12.01 for carbon
            // and 1.01 for hydrogen. Both are divided by fRho after the loop.
            this.fC += f * this.fuels[i].Dichte * this.fuels[i].VCO2 / this.fuels[i].M * (Single)12.01;
            this.fH += f * this.fuels[i].Dichte * 2 * this.fuels[i].VH2O / this.fuels[i].M * (Single)1.01;
            // The value is assigned rather than added, so if several matching entries are
            // selected, the one latest in table order decides fMH2O.
            if ((this.fuels[i].VH2O == 1) && (this.fuels[i].VO2 == 0) && (this.fuels[i].VCO2 == 0))
            {
              this.fMH2O = f * this.fuels[i].Dichte;
            }
          }
        }
        // Divides by the f-weighted density fRho from the loop.
        this.fC /= this.fRho;
        this.fH /= this.fRho;
        this.fMH2O /= this.fRho;


        // Example: with fHoHG 100 and fHuHG 90, Hu checked gives fHu 90 and fCwd = 100 * 10 / 90 =
        // 11.11. Ho checked gives fHu 100 and fCwd 10.
        if (this.m_radioHu.Checked)
        {
          this.fHu = this.fHuHG;
          this.fCwd = 100 * (this.fHoHG - this.fHuHG) / this.fHuHG;
        }
        else
        {
          this.fHu = this.fHoHG;
          this.fCwd = 100 * (this.fHoHG - this.fHuHG) / this.fHoHG;
        }

        // These are Single divisions, so a zero fVAGmin or fHu yields Infinity or NaN instead of
        // an exception.
        this.fFBr = this.fVAGmin / this.fHu;
        this.fCO2max = this.fVCO2 / this.fVAGmin * 100;
        this.fSO2max = this.fVSO2 / this.fVAGmin * 100;
        this.fH2Omaxtr = this.fVH2O / this.fVAGmin * 100;
        this.fA2 = (Single)(2.7443 * this.fVAGmin / fHu);
        this.fB = (Single)((0.000468 * this.fCO2max - 0.00054) * this.fVAGmin + 0.001512 * this.fH2Omaxtr * this.fVAGmin) / this.fHu;
        this.fDqi = this.fVAGmin * this.fCO2max * (Single)12.634 / this.fHu;
        // Kgr, Knet, Qgr and Qnet use fHoHG and fHuHG directly, so the Ho/Hu radio does not affect
        // them.
        this.fKgr = 255 * this.fC / this.fHoHG * this.fRho / 1000;
        this.fKnet = 255 * this.fC / this.fHuHG * this.fRho / 1000;
        this.fK1 = (Single)3.4 * this.fCO2max;
        this.fQgr = this.fHoHG / this.fRho;
        this.fQnet = this.fHuHG / this.fRho;

        // Example: fH 10 and fMH2O 2 give fX = 92.
        this.fX = 9 * this.fH + this.fMH2O;

        // Only the slots labelled above are written, so this switch and the label switch must keep
        // the same slot order.
        switch (this.m_iDevice)
        {
          case 330:
            this.m_textResultsGas[0].Text = this.fCO2max.ToString("F2");
            this.m_textResultsGas[1].Text = this.fVAGmin.ToString("F2");
            this.m_textResultsGas[2].Text = this.fHu.ToString("F2");
            this.m_textResultsGas[3].Text = this.fVLmin.ToString("F2");
            this.m_textResultsGas[4].Text = this.fH2Omaxtr.ToString("F2");
            switch (this.m_lossCoeffType)
            {
              case TLossCoeffType.USA:
              case TLossCoeffType.GB:
                this.m_textResultsGas[5].Text = this.fKgr.ToString("F2");
                this.m_textResultsGas[6].Text = this.fKnet.ToString("F2");
                this.m_textResultsGas[7].Text = this.fK1.ToString("F2");
                this.m_textResultsGas[8].Text = this.fQgr.ToString("F2");
                this.m_textResultsGas[9].Text = this.fQnet.ToString("F2");
                this.m_textResultsGas[10].Text = this.fX.ToString("F2");
                this.m_textResultsGas[11].Text = this.fSO2max.ToString("F2");
                break;

              default:
                this.m_textResultsGas[5].Text = this.fA2.ToString("F2");
                // B gets four decimals in this layout but only two in the 350 layout.
                this.m_textResultsGas[6].Text = this.fB.ToString("F4");
                this.m_textResultsGas[7].Text = this.fCwd.ToString("F2");
                // Slots 8 and 9 show 0.00, the values the C1 and C2 properties always return.
                Single dummy = new Single();
                dummy = 0;
                this.m_textResultsGas[8].Text = dummy.ToString("F2");
                this.m_textResultsGas[9].Text = dummy.ToString("F2");
                this.m_textResultsGas[10].Text = this.fDqi.ToString("F2");
                this.m_textResultsGas[11].Text = this.fSO2max.ToString("F2");
                break;
            }
            break;

          case 350:
            this.m_textResultsGas[0].Text = this.fCO2max.ToString("F2");
            this.m_textResultsGas[1].Text = this.fFBr.ToString("F2");
            switch (this.m_lossCoeffType)
            {
              case TLossCoeffType.USA:
              case TLossCoeffType.GB:
                this.m_textResultsGas[2].Text = this.fKgr.ToString("F2");
                this.m_textResultsGas[3].Text = this.fKnet.ToString("F2");
                this.m_textResultsGas[4].Text = this.fH2Omaxtr.ToString("F2");
                this.m_textResultsGas[5].Text = this.fVLmin.ToString("F2");
                this.m_textResultsGas[6].Text = this.fQgr.ToString("F2");
                this.m_textResultsGas[7].Text = this.fQnet.ToString("F2");
                this.m_textResultsGas[8].Text = this.fK1.ToString("F2");
                this.m_textResultsGas[9].Text = this.fH.ToString("F2");
                this.m_textResultsGas[10].Text = this.fMH2O.ToString("F2");
                this.m_textResultsGas[11].Text = String.Empty;
                break;

              default:
                this.m_textResultsGas[2].Text = this.fA2.ToString("F2");
                this.m_textResultsGas[3].Text = this.fB.ToString("F2");
                this.m_textResultsGas[4].Text = this.fH2Omaxtr.ToString("F2");
                this.m_textResultsGas[5].Text = this.fVLmin.ToString("F2");
                // Slots 6 to 10 are hidden in this layout and not written, so they keep whatever
                // text an earlier run left.
                this.m_textResultsGas[11].Text = String.Empty;
                break;
            }
            break;
        }

        // A valid total is the only way this page enables OK.
        this.m_buttonOK.Enabled = true;
      }
      else
      {
        // For an invalid total, every coefficient becomes NaN, and the properties then return NaN.
        this.fVLmin = Single.NaN;
        this.fVAGmin = Single.NaN;
        this.fHu = Single.NaN;
        this.fFBr = Single.NaN;
        this.fCO2max = Single.NaN;
        this.fSO2max = Single.NaN;
        this.fH2Omaxtr = Single.NaN;
        this.fA2 = Single.NaN;
        this.fB = Single.NaN;
        this.fCwd = Single.NaN;
        this.fDqi = Single.NaN;
        this.fKgr = Single.NaN;
        this.fKnet = Single.NaN;
        this.fK1 = Single.NaN;
        this.fQgr = Single.NaN;
        this.fQnet = Single.NaN;
        this.fX = Single.NaN;
        this.fRho = Single.NaN;
        this.fC = Single.NaN;
        this.fH = Single.NaN;
        this.fMH2O = Single.NaN;
        this.fHoHG = Single.NaN;
        this.fHuHG = Single.NaN;
        this.fVCO2 = Single.NaN;
        this.fVSO2 = Single.NaN;
        this.fVH2O = Single.NaN;

        // Only the result boxes are cleared; the labels keep the layout set above.
        for (int i = 0; i < this.m_textResultsGas.Length; i++)
        {
          this.m_textResultsGas[i].Text = String.Empty;
        }
        this.m_buttonOK.Enabled = false;
      }
    }

    /// <summary>
    /// Recomputes the solid results on every mask edit or solid country change. It uses the mass
    /// percentages and the two heating values in kJ/kg.
    /// </summary>
    private void OnSolidChanged(object sender, EventArgs e)
    {
      // The solid country combo overrides the scheme; an index of -1 leaves it as it was.
      if (this.m_comboCountrySolid.SelectedIndex == 0)
      {
        this.m_lossCoeffType = TLossCoeffType.D;
      }

      if (this.m_comboCountrySolid.SelectedIndex == 1)
      {
        this.m_lossCoeffType = TLossCoeffType.GB;
      }

      if (this.m_comboCountrySolid.SelectedIndex == 2)
      {
        this.m_lossCoeffType = TLossCoeffType.USA;
      }

      // adapt labels
      switch (this.m_iDevice)
      {
        case 330:
          this.m_labelResultsSolid[0].Text = "CO2 max";
          this.m_labelResultsSolid[1].Text = "V AG,min";
          this.m_labelResultsSolid[2].Text = "Hu";
          this.m_labelResultsSolid[3].Text = "V Lmin";
          this.m_labelResultsSolid[4].Text = "H2O max";
          switch (this.m_lossCoeffType)
          {
            case TLossCoeffType.USA:
            case TLossCoeffType.GB:
              this.m_labelResultsSolid[5].Text = "K Gr";
              this.m_labelResultsSolid[6].Text = "K net";
              this.m_labelResultsSolid[7].Text = "K1";
              this.m_labelResultsSolid[8].Text = "Q Gr";
              this.m_labelResultsSolid[9].Text = "Q net";
              this.m_labelResultsSolid[10].Text = "X";
              this.m_labelResultsSolid[11].Text = "SO2 max";
              break;

            default:
              this.m_labelResultsSolid[5].Text = "A2";
              this.m_labelResultsSolid[6].Text = "B";
              this.m_labelResultsSolid[7].Text = "C WD";
              this.m_labelResultsSolid[8].Text = "C1";
              this.m_labelResultsSolid[9].Text = "C2";
              this.m_labelResultsSolid[10].Text = "D qi";
              this.m_labelResultsSolid[11].Text = "SO2 max";
              break;
          }
          break;

        // Same slot layout as the gas page, so both pages read alike for each device and scheme.
        case 350:
          this.m_labelResultsSolid[0].Text = "CO2 max";
          this.m_labelResultsSolid[1].Text = "FBr";
          switch (this.m_lossCoeffType)
          {
            case TLossCoeffType.USA:
            case TLossCoeffType.GB:
              this.m_labelResultsSolid[2].Text = "Kgr";
              this.m_labelResultsSolid[3].Text = "Knet";
              this.m_labelResultsSolid[4].Text = "H2O max";
              this.m_labelResultsSolid[5].Text = "VLmin";
              this.m_labelResultsSolid[6].Text = "Qgr";
              this.m_labelResultsSolid[7].Text = "Qnet";
              this.m_labelResultsSolid[8].Text = "K1";
              this.m_labelResultsSolid[9].Text = "H";
              this.m_labelResultsSolid[10].Text = "MH2O";
              // hide results
              this.m_labelResultsSolid[11].Text = String.Empty;
              this.m_textResultsSolid[6].Show();
              this.m_textResultsSolid[7].Show();
              this.m_textResultsSolid[8].Show();
              this.m_textResultsSolid[9].Show();
              this.m_textResultsSolid[10].Show();
              this.m_textResultsSolid[11].Hide();
              break;

            default:
              this.m_labelResultsSolid[2].Text = "A2";
              this.m_labelResultsSolid[3].Text = "B";
              this.m_labelResultsSolid[4].Text = "H2O max";
              this.m_labelResultsSolid[5].Text = "VLmin";
              // hide results
              this.m_labelResultsSolid[6].Text = String.Empty;
              this.m_labelResultsSolid[7].Text = String.Empty;
              this.m_labelResultsSolid[8].Text = String.Empty;
              this.m_labelResultsSolid[9].Text = String.Empty;
              this.m_labelResultsSolid[10].Text = String.Empty;
              this.m_labelResultsSolid[11].Text = String.Empty;
              this.m_textResultsSolid[6].Hide();
              this.m_textResultsSolid[7].Hide();
              this.m_textResultsSolid[8].Hide();
              this.m_textResultsSolid[9].Hide();
              this.m_textResultsSolid[10].Hide();
              this.m_textResultsSolid[11].Hide();
              break;
          }
          break;
      }


      FieldList fieldList = new FieldList();

      // Copies the current mask entries into a fresh list, keyed by the names given in the
      // constructor.
      this.m_entryMask.Read(fieldList);

      Single total = 0;
      Single carbon = 0;
      Single oxygen = 0;
      Single sulfur = 0;
      Single nitrogen = 0;
      Single ash = 0;
      Single heatingValue = 0;
      Single upperHeatingValue = 0;

      // fH and fMH2O double as the hydrogen and water inputs. They are zeroed first so a failed
      // conversion gives 0 rather than a previous run's value.
      fH = 0;
      fMH2O = 0;

      // Each field is converted separately; one that fails stays 0, and the others still count.
      try
      {
        carbon = System.Convert.ToSingle(fieldList.GetField("Carbon"));
      }
      catch
      {
      }

      try
      {
        oxygen = System.Convert.ToSingle(fieldList.GetField("Oxygen"));
      }
      catch
      {
      }

      try
      {
        sulfur = System.Convert.ToSingle(fieldList.GetField("Sulfur"));
      }
      catch
      {
      }

      try
      {
        nitrogen = System.Convert.ToSingle(fieldList.GetField("Nitrogen"));
      }
      catch
      {
      }

      try
      {
        fH = System.Convert.ToSingle(fieldList.GetField("Hydrogen"));
      }
      catch
      {
      }

      try
      {
        ash = System.Convert.ToSingle(fieldList.GetField("Ash"));
      }
      catch
      {
      }

      try
      {
        fMH2O = System.Convert.ToSingle(fieldList.GetField("Water"));
      }
      catch
      {
      }

      try
      {
        heatingValue = System.Convert.ToSingle(fieldList.GetField("HeatingValue"));
      }
      catch
      {
      }

      try
      {
        upperHeatingValue = System.Convert.ToSingle(fieldList.GetField("UpperHeatingValue"));
      }
      catch
      {
      }

      // Sum of the seven analysed components in mass percent.
      total = carbon + oxygen + fH + nitrogen + sulfur + fMH2O + ash;

      // Inerts are the remainder to 100. For example, C 80 and H 5 with the rest 0 give a total of
      // 85 and Inerts "15.0".
      Single inerts = 100 - total;
      fieldList.SetField("Inerts", inerts.ToString("F1"));

      // Refills the mask so the new Inerts value appears.
      this.m_entryMask.Fill(fieldList);

      // Invalid when the components exceed 100 (inerts below 0), when the total is 0 or less, or
      // when either heating value is 0. Unlike the gas page, the coefficient fields are not reset
      // here.
      if (inerts < 0 || inerts >= 100 || heatingValue == 0 || upperHeatingValue == 0)
      {
        for (int i = 0; i < this.m_textResultsSolid.Length; i++)
        {
          this.m_textResultsSolid[i].Text = String.Empty;
        }
        this.m_buttonOK.Enabled = false;
      }
      else
      {
        // calculation
        Single Omin = (Single)(1.867 * carbon + 5.6 * fH + 0.7 * sulfur - 0.7 * oxygen) / 100;
        // Example with C 80, H 5 and the rest 0: Omin = (149.36 + 28) / 100 = 1.7736 and Lmin =
        // 100 * 1.7736 / 21 = 8.4457.
        Single Lmin = 100 * Omin / 21;
        // The water term also adds the typed moisture as fMH2O / 100 / 0.804. Continuing the
        // example: CO2 1.4936, H2O 0.56, SO2 0, and N2 = 0 + 8.4457 - 1.7736 = 6.6721.
        Single CO2 = (Single)(1.867 * carbon / 100);
        Single H2O = (Single)(11.2 * fH / 100 + fMH2O / 100 / 0.804);
        Single SO2 = (Single)(0.7 * sulfur / 100);
        Single N2 = (Single)(0.8 * nitrogen / 100) + Lmin - Omin;
        // O2 is fixed at 0, so summe is the other four, and Vf drops the water. Continuing the
        // example: summe 8.7257 and Vf 8.1657.
        Single O2 = 0;
        Single summe = CO2 + H2O + SO2 + N2 + O2;
        Single Vf = summe - H2O;

        // fVLmin repeats the Lmin formula, and fVAGmin is Vf.
        this.fVLmin = 100 * Omin / 21;
        this.fVAGmin = Vf;
        // Heating values are entered in kJ/kg and divided by 1000 for fHu, fQgr and fQnet.
        // Continuing the example with heatingValue 30000: fHu 30 and fFBr = 1000 * 8.1657 / 30000
        // = 0.2722.
        this.fHu = heatingValue / 1000;
        this.fFBr = 1000 * Vf / heatingValue;
        // Continuing the example: fCO2max = 100 * 1.4936 / 8.1657 = 18.29 and fH2Omaxtr = 100 *
        // 0.56 / 8.1657 = 6.86.
        this.fCO2max = 100 * CO2 / Vf;
        this.fSO2max = 100 * SO2 / Vf;
        this.fH2Omaxtr = 100 * H2O / Vf;
        this.fA2 = (Single)(2.7443 * this.fVAGmin / this.fHu);
        this.fB = (Single)((0.000468 * this.fCO2max - 0.00054) * this.fVAGmin + 0.001512 * this.fH2Omaxtr * this.fVAGmin) / this.fHu;
        // fCwd is always relative to the lower heating value here; the Ho/Hu radios on the gas
        // page play no part.
        this.fCwd = 100 * (upperHeatingValue - heatingValue) / heatingValue;
        this.fDqi = this.fVAGmin * this.fCO2max * (Single)12.634 / this.fHu;
        // These divide by the raw kJ/kg values, without the fRho / 1000 scaling of the gas page.
        // Example: fKnet = 255 * 80 / 30000 = 0.68.
        this.fKgr = 255 * carbon / upperHeatingValue;
        this.fKnet = 255 * carbon / heatingValue;
        this.fK1 = (Single)3.4 * this.fCO2max;
        this.fQgr = upperHeatingValue / 1000;
        this.fQnet = heatingValue / 1000;
        // Continuing the example with water 0 and H 5: fX = 45.
        this.fX = this.fMH2O + 9 * this.fH;


        // Writes the same slots as the gas page for each device and scheme.
        switch (this.m_iDevice)
        {
          case 330:
            this.m_textResultsSolid[0].Text = this.fCO2max.ToString("F2");
            this.m_textResultsSolid[1].Text = this.fVAGmin.ToString("F2");
            this.m_textResultsSolid[2].Text = this.fHu.ToString("F2");
            this.m_textResultsSolid[3].Text = this.fVLmin.ToString("F2");
            this.m_textResultsSolid[4].Text = this.fH2Omaxtr.ToString("F2");
            switch (this.m_lossCoeffType)
            {
              case TLossCoeffType.USA:
              case TLossCoeffType.GB:
                this.m_textResultsSolid[5].Text = this.fKgr.ToString("F2");
                this.m_textResultsSolid[6].Text = this.fKnet.ToString("F2");
                this.m_textResultsSolid[7].Text = this.fK1.ToString("F2");
                this.m_textResultsSolid[8].Text = this.fQgr.ToString("F2");
                this.m_textResultsSolid[9].Text = this.fQnet.ToString("F2");
                this.m_textResultsSolid[10].Text = this.fX.ToString("F2");
                this.m_textResultsSolid[11].Text = this.fSO2max.ToString("F2");
                break;

              default:
                this.m_textResultsSolid[5].Text = this.fA2.ToString("F2");
                this.m_textResultsSolid[6].Text = this.fB.ToString("F4");
                this.m_textResultsSolid[7].Text = this.fCwd.ToString("F2");
                Single dummy = new Single();
                dummy = 0;
                this.m_textResultsSolid[8].Text = dummy.ToString("F2");
                this.m_textResultsSolid[9].Text = dummy.ToString("F2");
                this.m_textResultsSolid[10].Text = this.fDqi.ToString("F2");
                this.m_textResultsSolid[11].Text = this.fSO2max.ToString("F2");
                break;
            }
            break;

          case 350:
            this.m_textResultsSolid[0].Text = this.fCO2max.ToString("F2");
            this.m_textResultsSolid[1].Text = this.fFBr.ToString("F2");
            switch (this.m_lossCoeffType)
            {
              case TLossCoeffType.USA:
              case TLossCoeffType.GB:
                this.m_textResultsSolid[2].Text = this.fKgr.ToString("F2");
                this.m_textResultsSolid[3].Text = this.fKnet.ToString("F2");
                this.m_textResultsSolid[4].Text = this.fH2Omaxtr.ToString("F2");
                this.m_textResultsSolid[5].Text = this.fVLmin.ToString("F2");
                this.m_textResultsSolid[6].Text = this.fQgr.ToString("F2");
                this.m_textResultsSolid[7].Text = this.fQnet.ToString("F2");
                this.m_textResultsSolid[8].Text = this.fK1.ToString("F2");
                this.m_textResultsSolid[9].Text = this.fH.ToString("F2");
                this.m_textResultsSolid[10].Text = this.fMH2O.ToString("F2");
                this.m_textResultsSolid[11].Text = String.Empty;
                break;

              default:
                this.m_textResultsSolid[2].Text = this.fA2.ToString("F2");
                this.m_textResultsSolid[3].Text = this.fB.ToString("F2");
                this.m_textResultsSolid[4].Text = this.fH2Omaxtr.ToString("F2");
                this.m_textResultsSolid[5].Text = this.fVLmin.ToString("F2");
                this.m_textResultsSolid[11].Text = String.Empty;
                break;
            }
            break;
        }

        // Valid solid input is the only way this page enables OK.
        this.m_buttonOK.Enabled = true;
      }
    }

    /// <summary>
    /// Both pages share the coefficient fields, m_lossCoeffType and the OK button, so switching
    /// tabs reruns the calculation of the page that becomes visible. The properties and OK state
    /// then follow that page and its own country combo.
    /// </summary>
    private void OnSelectedTabChanged(object sender, SelectedTabChangedEventArgs e)
    {
      if (e.Tab == this.m_tabPageGas.Tab)
      {
        this.OnFuelChanged(this, EventArgs.Empty);
      }
      if (e.Tab == this.m_tabPageSolidFuel.Tab)
      {
        this.OnSolidChanged(this, EventArgs.Empty);
      }
    }
  }
}
