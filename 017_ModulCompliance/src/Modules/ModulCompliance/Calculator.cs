/*
 * Turns raw analyzer readings into scaled gas concentrations and then into emission rates. Callers
 * set the public inputs, call DoCalculations, and read results through the *_String properties.
 * Those properties format the private results or show "-" when a result is null. DoCalculations
 * first scales the O2, CO, NO and NO2 readings and sums NO and NO2 into NOx. It then converts the
 * chosen O2, CO and NOx values to lb/mmBtu, lb/hr or g/hp-hr, depending on EquipmentType. Each
 * result is assigned only when its guard passes.
 */
using System.Collections.Generic;


namespace Obbera.Modul.Compliance
{
    /// <summary>
    /// Each instance holds one set of inputs and results. DoCalculations reads and writes the same
    /// properties, so an instance reused for a second calculation keeps any earlier result whose
    /// guard fails the second time.
    /// </summary>
    class Calculator
    {

        #region PrimaryGas

        #region Oxygen - O2

        /// <summary>
        /// Scaled O2 value; null until DoCalculations computes it from the four readings below.
        /// </summary>
        private float? C_GAS_O2
        {
            get;
            set;
        }

        /// <summary>
        /// F1 keeps one decimal, so 3.04 gives "3.0". The current culture sets the decimal
        /// separator.
        /// </summary>
        public string C_GAS_O2_String
        {
            get
            {
                if (this.C_GAS_O2.HasValue)
                { return this.C_GAS_O2.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        /// <summary>
        /// Raw reading that DoCalculations scales. When the scaled value is null it is also used
        /// directly as the O2 value in the rate formulas.
        /// </summary>
        public float? C_A_O2
        {
            get;
            set;
        }

        /// <summary>
        /// Subtracted from both the raw reading and C_PS_O2, so a raw reading equal to this value
        /// scales to 0.
        /// </summary>
        public float? C_P0_O2
        {
            get;
            set;
        }

        /// <summary>
        /// Value the result takes when the raw reading equals C_PS_O2, since (PS−P0)×S/(PS−P0) = S.
        /// </summary>
        public float? C_S_O2
        {
            get;
            set;
        }

        /// <summary>
        /// Must differ from C_P0_O2, or the scaling step is skipped and C_GAS_O2 keeps its previous
        /// value.
        /// </summary>
        public float? C_PS_O2
        {
            get;
            set;
        }

        #endregion

        #region CarbonMonoxide - CO

        /// <summary>
        /// Scaled CO value, computed like C_GAS_O2; null until scaling succeeds.
        /// </summary>
        private float? C_GAS_CO
        {
            get;
            set;
        }

        /// <summary>
        /// F0 rounds to a whole number, so 12.6 gives "13".
        /// </summary>
        public string C_GAS_CO_String
        {
            get
            {
                if (this.C_GAS_CO.HasValue)
                { return this.C_GAS_CO.Value.ToString("F0"); }
                else
                { return "-"; }
            }
        }

        /// <summary>
        /// Raw CO reading; also the fallback CO value for the rate formulas when C_GAS_CO is null.
        /// </summary>
        public float? C_A_CO
        {
            get;
            set;
        }

        public float? C_P0_CO
        {
            get;
            set;
        }

        public float? C_S_CO
        {
            get;
            set;
        }

        public float? C_PS_CO
        {
            get;
            set;
        }

        #endregion



        #endregion

        #region SecondaryGas

        #region CarbonMonoxide - CO

        /// <summary>
        /// Assigned only for the emission350, 340, 335 and 325 types.
        /// </summary>
        private float? CO_LB_MMBTU
        {
            get;
            set;
        }

        public string CO_LB_MMBTU_String
        {
            get
            {
                if (this.CO_LB_MMBTU.HasValue)
                { return this.CO_LB_MMBTU.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        
        /// <summary>
        /// Assigned by all three equipment groups, but derived differently in each.
        /// </summary>
        private float? CO_LB_HR
        {
            get;
            set;
        }

        public string CO_LB_HR_String
        {
            get
            {
                if (this.CO_LB_HR.HasValue)
                { return this.CO_LB_HR.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        /// <summary>
        /// Assigned only for the marine types and for emission450 and 455.
        /// </summary>
        private float? CO_GM_HP_HRS
        {
            get;
            set;
        }

        public string CO_GM_HP_HRS_String
        {
            get
            {
                if (this.CO_GM_HP_HRS.HasValue)
                { return this.CO_GM_HP_HRS.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        #endregion

        #region NitricOxide - NO

        /// <summary>
        /// Scaled NO value; one of the two addends of C_GAS_NOX.
        /// </summary>
        private float? C_GAS_NO
        {
            get;
            set;
        }

        public string C_GAS_NO_String
        {
            get
            {
                if (this.C_GAS_NO.HasValue)
                { return this.C_GAS_NO.Value.ToString("F0"); }
                else
                { return "-"; }
            }
        }

        public float? C_A_NO
        {
            get;
            set;
        }

        public float? C_P0_NO
        {
            get;
            set;
        }

        public float? C_S_NO
        {
            get;
            set;
        }

        public float? C_PS_NO
        {
            get;
            set;
        }

        #endregion

        #region NitrogenDioxid - NO2

        /// <summary>
        /// Scaled NO2 value; the other addend of C_GAS_NOX.
        /// </summary>
        private float? C_GAS_NO2
        {
            get;
            set;
        }

        public string C_GAS_NO2_String
        {
            get
            {
                if (this.C_GAS_NO2.HasValue)
                { return this.C_GAS_NO2.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        public float? C_A_NO2
        {
            get;
            set;
        }

        public float? C_P0_NO2
        {
            get;
            set;
        }

        public float? C_S_NO2
        {
            get;
            set;
        }

        public float? C_PS_NO2
        {
            get;
            set;
        }

        #endregion

        #region NitrogenOXide - NOX

        /// <summary>
        /// Null unless both C_GAS_NO and C_GAS_NO2 have values, because a nullable sum is null when
        /// either side is.
        /// </summary>
        private float? C_GAS_NOX
        {
            get;
            set;
        }

        public string C_GAS_NOX_String
        {
            get
            {
                if (this.C_GAS_NOX.HasValue)
                { return this.C_GAS_NOX.Value.ToString("F0"); }
                else
                { return "-"; }
            }
        }


        /// <summary>
        /// Assigned only for the emission350, 340, 335 and 325 types.
        /// </summary>
        private float? NOX_LB_MMBTU
        {
            get;
            set;
        }

        public string NOX_LB_MMBTU_String
        {
            get
            {
                if (this.NOX_LB_MMBTU.HasValue)
                { return this.NOX_LB_MMBTU.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        /// <summary>
        /// lb/hr result; its source is lb/mmBtu, g/hp-hr or a direct formula, depending on the
        /// equipment group.
        /// </summary>
        private float? NOX_LB_HR
        {
            get;
            set;
        }

        public string NOX_LB_HR_String
        {
            get
            {
                if (this.NOX_LB_HR.HasValue)
                { return this.NOX_LB_HR.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        /// <summary>
        /// g/hp-hr result; assigned only for the marine types and for emission450 and 455.
        /// </summary>
        private float? NOX_GM_HP_HRS
        {
            get;
            set;
        }

        public string NOX_GM_HP_HRS_String
        {
            get
            {
                if (this.NOX_GM_HP_HRS.HasValue)
                { return this.NOX_GM_HP_HRS.Value.ToString("F1"); }
                else
                { return "-"; }
            }
        }

        #endregion

        #endregion

        #region otherValues
        
        /// <summary>
        /// Multiplier in every rate formula. No rate is computed unless it is above 0.
        /// </summary>
        public float F
        {
            get;
            set;
        }

        /// <summary>
        /// Turns lb/mmBtu into lb/hr for the emission350 group and enters the lb/hr formula
        /// directly for emission450 and 455. Each of those steps is skipped at 0.
        /// </summary>
        public float HeatInput
        {
            get;
            set;
        }

        /// <summary>
        /// Multiplier for lb/hr in the marine types and divisor for g/hp-hr in emission450 and 455.
        /// Each of those steps is skipped at 0.
        /// </summary>
        public float EngineHorsepower
        {
            get;
            set;
        }

        /// <summary>
        /// Read only by the marine types, whose formulas require it to be above 0.
        /// </summary>
        public float SpecificFuelConsumption
        {
            get;
            set;
        }

        /// <summary>
        /// Selects the rate branch. The unknown type and any value not listed compute
        /// concentrations only.
        /// </summary>
        public ElnoRex.EquipmentType EquipmentType
        {
            get;
            set;
        }

        /// <summary>
        /// Grams per pound. It multiplies to convert lb to g and divides to convert g to lb.
        /// </summary>
        private readonly float lb_to_g = 453.59238f;

        #endregion

        #region constructor

        /// <summary>
        /// Zero and span readings both start at 0, so every scaling guard fails until the caller
        /// sets distinct values. C_A_O2 = 0 and the ambient NO and NO2 zeros still give non-null
        /// fallback x and z values, so with F and the other inputs set, the rate formulas can yield
        /// 0 results.
        /// </summary>
        public Calculator()
        {
            //Field 6   Ambient O2%         C_A_O2
            //Field 22  Stack O2 %          C_GAS_O2

            this.C_GAS_O2 = null;
            this.C_A_O2 = 0;
            this.C_P0_O2 = 0;
            this.C_S_O2 = 0;
            this.C_PS_O2 = 0;

            //Field 5   Ambient CO          C_A_CO
            //Field 21  Stack CO            C_GAS_CO

            this.C_GAS_CO = null;
            this.C_A_CO = 0;
            this.C_P0_CO = 0;
            this.C_S_CO = 0;
            this.C_PS_CO = 0;

            //Field 13  Ambient NO          C_A_NO
            //Field 29  Stack NO            C_GAS_NO

            this.C_GAS_NO = null;
            this.C_A_NO = 0;
            this.C_P0_NO = 0;
            this.C_S_NO = 0;
            this.C_PS_NO = 0;

            this.C_GAS_NO2 = null;
            this.C_A_NO2 = 0;
            this.C_P0_NO2 = 0;
            this.C_S_NO2 = 0;
            this.C_PS_NO2 = 0;

            //Field 32  Stack NOx           C_GAS_NOX
            this.C_GAS_NOX = null;

            //Field 76 lb/mmBtu             CO_LB_MMBTU
            //Field 87 lb/mmBtu             NOX_LB_MMBTU
            //Field 75 g/hp-hr              CO_GM_HP_HRS
            //Field 86 g/hp-hr              NOX_GM_HP_HRS
            this.CO_LB_MMBTU = null;
            this.CO_GM_HP_HRS = null;
            this.NOX_LB_MMBTU = null;
            this.NOX_GM_HP_HRS = null;

            this.F = 0f;
            this.HeatInput = 0f;

            this.EngineHorsepower = 0f;

            this.SpecificFuelConsumption = 0f;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Must be called after the inputs are set. It only overwrites results whose guards pass
        /// and resets nothing.
        /// </summary>
        public void DoCalculations()
        {
            #region PrimaryGas

            #region Oxygen

            // The C_PS_O2 != C_P0_O2 check prevents a zero denominator, which in float arithmetic
            // would give infinity or NaN rather than an exception.
            if (C_A_O2 != null && C_P0_O2 != null && C_S_O2 != null && C_PS_O2 != null && C_PS_O2 != C_P0_O2)
            {
                try
                {
                    // Example: A=10, P0=1, S=20, PS=19 gives (9×20)/18 = 10.
                    C_GAS_O2 = ((C_A_O2 - C_P0_O2) * C_S_O2) / (C_PS_O2 - C_P0_O2);
                }
                catch
                {

                }
            }
            #endregion

            #region Kohlenmonoxid

            if (C_A_CO != null && C_P0_CO != null && C_S_CO != null && C_PS_CO != null && C_PS_CO != C_P0_CO)
            {
                try
                {
                    // Same two-point scaling as O2, applied to CO.
                    C_GAS_CO = ((C_A_CO - C_P0_CO) * C_S_CO) / (C_PS_CO - C_P0_CO);
                }
                catch
                {
                }
            }

            #endregion

            #endregion

            #region SecondaryGas

            #region Nitrogen oxide

            if (C_A_NO != null && C_P0_NO != null && C_S_NO != null && C_PS_NO != null && C_PS_NO != C_P0_NO)
            {
                try
                {
                    // Same two-point scaling, applied to NO.
                    C_GAS_NO = ((C_A_NO - C_P0_NO) * C_S_NO) / (C_PS_NO - C_P0_NO);
                }
                catch
                {
                }
            }

            if (C_A_NO2 != null && C_P0_NO2 != null && C_S_NO2 != null && C_PS_NO2 != null && C_PS_NO2 != C_P0_NO2)
            {
                try
                {
                    // Same two-point scaling, applied to NO2.
                    C_GAS_NO2 = ((C_A_NO2 - C_P0_NO2) * C_S_NO2) / (C_PS_NO2 - C_P0_NO2);
                }
                catch
                {
                }
            }

            // NOx is the plain sum of the scaled NO and NO2.
            C_GAS_NOX = C_GAS_NO + C_GAS_NO2;

            #endregion

            #endregion

            #region Werte gesetzt

            // x is the O2 value, y the CO value and z the NOx value used by the rate formulas
            // below.
            float? x = null;
            float? y = null;
            float? z = null;
            
            // The scaled value is preferred, with the raw reading as fallback. If C_A_O2 was set
            // to null, x stays null and every rate is skipped.
            if (C_GAS_O2 != null)
            {
                x = C_GAS_O2;
            }

            else
            {
                x = C_A_O2;
            }

                if (C_GAS_CO != null)
                {
                    y = C_GAS_CO;
                }

                else
                {
                    y = C_A_CO;
                }
                
                // The raw NO+NO2 sum is the fallback. The scaled sum replaces it only when both
                // scaled values exist, so a single scaled value leaves the raw sum in place.
                if (C_A_NO != null && C_A_NO2 != null)
                {
                    z = C_A_NO + C_A_NO2;
                }

                if (C_GAS_NO != null)
                {
                    if (C_GAS_NO2 != null)
                    {
                        z = C_GAS_NO + C_GAS_NO2;
                    }
                }

                switch (EquipmentType)
                {
                    case ElnoRex.EquipmentType.unknown:

                        break;

                    //350
                    case ElnoRex.EquipmentType.emission350:
                    //340
                    case ElnoRex.EquipmentType.emission340:
                    //335
                    case ElnoRex.EquipmentType.emission335:
                    //325
                    case ElnoRex.EquipmentType.emission325:
                        // x < 20.9 keeps the (20.9 − x) denominator positive. Example: z=100,
                        // F=8710, x=3 gives 100×1.19e-7×8710×20.9/17.9 ≈ 0.121 lb/mmBtu, shown as
                        // "0.1".
                        if (z != null && x != null && this.F > 0 && x < 20.9f && x != null)
                        {
                            // conc(ppm) × 1.19 × 10-7 × F (scf/10^6 Btu) × 20.9 / (20.9-%O2)
                            NOX_LB_MMBTU = (float)((z * 1.19 * 0.0000001 * F * 20.9) / (20.9 - x));
                        }

                        // Same O2 correction as NOx, using the CO factor 7.27e-8.
                        if (y != null && x != null && this.F > 0 && x < 20.9f && x != null)
                        {
                            //COlbmmBtu = COppm * 7.27 * 10-8 * F * 20.9 / (20.9-O2conc) in %
                            CO_LB_MMBTU = (float)((y * 7.27 * 0.00000001 * F * 20.9) / (20.9 - x));
                        }

                        // Continuing the example with HeatInput=50: 0.121×50 ≈ 6.05 lb/hr.
                        if (NOX_LB_MMBTU != null && this.HeatInput > 0)
                        {
                            NOX_LB_HR = NOX_LB_MMBTU * this.HeatInput;
                        }

                        if (CO_LB_MMBTU != null && this.HeatInput > 0)
                        {
                            CO_LB_HR = CO_LB_MMBTU * this.HeatInput;
                        }

                        break;
                    
                    //350G
                    case ElnoRex.EquipmentType.emission350G_Marine:
                    //340G
                    case ElnoRex.EquipmentType.emission340G_Marine:
                    //335G
                    case ElnoRex.EquipmentType.emission335G_Marine:


                        // Example: z=100, F=8710, x=3, SFC=7000 gives 0.121×7000×1e-6×453.59 ≈
                        // 0.384 g/hp-hr.
                        if (z != null && x != null && this.F > 0 && this.SpecificFuelConsumption > 0 && x < 20.9f && x != null)
                        {
                            // g / bhp hr = ppm x 1.19 x 10 -7 x F (scf/10 6 Btu) x 20.9 x SFC x 10 -6 x g/lb / (20.9-O 2 )
                            NOX_GM_HP_HRS = (float)((z * 1.19 * 0.0000001 * F * 20.9 * this.SpecificFuelConsumption * 0.000001 * this.lb_to_g) / (20.9 - x));
                        }

                        if (y != null && x != null && this.F > 0 && this.SpecificFuelConsumption > 0f && x < 20.9f && x != null)
                        {
                            //g / bhp hr = ppm x 7.27 x 10 -8 x F (scf/10 6 Btu) x 20.9 x SFC x 10 -6 x g/lb / (20.9-O 2 )
                            CO_GM_HP_HRS = (float)((y * 7.27 * 0.00000001 * F * 20.9 * this.SpecificFuelConsumption * 0.000001 * this.lb_to_g) / (20.9 - x));
                        }

                        // Continuing the example with 1000 hp: 0.384×1000/453.59 ≈ 0.847 lb/hr.
                        if (NOX_GM_HP_HRS != null && this.EngineHorsepower > 0f)
                        {
                            NOX_LB_HR = (NOX_GM_HP_HRS * this.EngineHorsepower) / this.lb_to_g;
                        }

                        if (CO_GM_HP_HRS != null && this.EngineHorsepower > 0f)
                        {
                            CO_LB_HR = (CO_GM_HP_HRS * this.EngineHorsepower) / this.lb_to_g;
                        }

                        break;

                    //450
                    case ElnoRex.EquipmentType.emission450:
                    //455
                    case ElnoRex.EquipmentType.emission455:

                        // Example: z=100, F=8710, x=3, HeatInput=50 gives about 6.05 lb/hr
                        // directly, without a lb/mmBtu step.
                        if (z != null && x != null && this.F > 0 && x < 20.9f && x != null && this.HeatInput > 0)
                        {
                            // NOXlbhr = ppm x 1.19 x 10 -7 x F (scf/10 6 Btu) x heat input x 20.9/(20.9-O 2 )
                            NOX_LB_HR = (float)((z * 1.19 * 0.0000001 * F * HeatInput * 20.9) / (20.9 - x));
                        }
                        
                        if (y != null && x != null && this.F > 0 && x < 20.9f && x != null && this.HeatInput > 0)
                        {
                            //COlbhr = ppm x 7.27 x 10 -8 x F (scf/10 6 Btu) x heat input x 20.9/(20.9-O 2 )
                            CO_LB_HR = (float)((y * 7.27 * 0.00000001 * F * HeatInput * 20.9) / (20.9 - x));
                        }

                        // Continuing the example with 1000 hp: 453.59×6.05/1000 ≈ 2.74 g/hp-hr.
                        // The source is whatever NOX_LB_HR holds, which may be an earlier result
                        // if the guard above failed.
                        if (NOX_LB_HR != null && this.EngineHorsepower > 0f)
                        {
                            //NOXgmhphr = g/lb x lb/hr / bhp
                            NOX_GM_HP_HRS = (this.lb_to_g * NOX_LB_HR) / this.EngineHorsepower;
                        }

                        if (CO_LB_HR != null && this.EngineHorsepower > 0f)
                        {
                            //COgmhphr = g/lb x lb/hr / bhp
                            CO_GM_HP_HRS = (this.lb_to_g * CO_LB_HR) / this.EngineHorsepower;
                        }

                        break;

                    // Unlisted types leave every rate property untouched.
                    default:
                        break;
                }

            #endregion
        }

        #endregion

        #region public static properties

        /// <summary>
        /// Public, static and writable, so a value assigned anywhere is seen through every
        /// instance.
        /// </summary>
        public static float MAX_REL_DEVIATION = 2.0f;

        #endregion

    }
}
