/*
 * Defines key strings for configuration and measurement values, and the ordered measurement-guide
 * screens for each test method. It also answers forward and backward navigation through those
 * screens. Both navigation methods pick a list by TestMethod, find the current screen in it and
 * return its neighbour. When no neighbour exists they fall back to
 * MeasurementGuide_CheckComputerdata. The methods share only the static arrays, so reordering an
 * array changes that method's guide order in both directions.
 */
namespace Obbera.Modul.Compliance
{
    internal class ComplianceTestDefinitions
    {
        public const string ConfigShowMeasurementGuide = "ComplianceTestingShowMeasurementGuide";


        //measurment Values Buildup:
        public const string PretestMeasurement = "ComplianceTesting.PretestMeasurement";
        public const string PosttestMeasurement = "ComplianceTesting.PosttestMeasurement"; 
        public const string SourcetestMeasurement = "ComplianceTesting.SourcetestMeasurement"; 

        #region lists for different Methods

        /// <summary>
        /// Navigation reads each array by position, so an entry's neighbours decide where Next and
        /// Previous go. A screen missing from a method's list, such as MeasurementGuide_Pretest for
        /// CTM034, sends both directions to the first screen.
        /// </summary>
        private static ModulIndex[] MeasurementGuideModuleListCTM034 = 
                {
                    ModulIndex.MeasurementGuide_CheckComputerdata,
                    ModulIndex.MeasurementGuide_placeCuvettesInThermostate,
                    ModulIndex.MTK_setReferencePointMarker,
                    ModulIndex.MTK_Measurement,
                    ModulIndex.MTK_waitFiveMinutes,
                    ModulIndex.MTK_GenerateReport,
                };

        private static ModulIndex[] MeasurementGuideModuleListEPA = 
                {
                    ModulIndex.MeasurementGuide_CheckComputerdata,
                    ModulIndex.MeasurementGuide_Pretest,
                    ModulIndex.MeasurementGuide_PutProbeInChannel,
                    ModulIndex.MTK_setReferencePointMarker,
                    ModulIndex.MTK_Measurement,
                    ModulIndex.MTK_AnalyseResults,
                    ModulIndex.MTK_waitFiveMinutes,
                    ModulIndex.MTK_GenerateReport,
                };

        private static ModulIndex[] MeasurementGuideModuleListASTM6522 = 
                {
                    ModulIndex.MeasurementGuide_CheckComputerdata,
                    ModulIndex.MeasurementGuide_Pretest,
                    ModulIndex.MeasurementGuide_PutProbeInChannel,
                    ModulIndex.MTK_setReferencePointMarker,
                    ModulIndex.MTK_Measurement,
                    ModulIndex.MTK_GenerateReport,
                };

        /// <summary>
        /// Used for TestMethod.UserDefined and for any method without its own case; it holds every
        /// screen that appears in the other three lists.
        /// </summary>
        private static ModulIndex[] MeasurementGuideModuleListCustom = 
                {
                    ModulIndex.MeasurementGuide_CheckComputerdata,
                    ModulIndex.MeasurementGuide_Pretest,
                    ModulIndex.MeasurementGuide_placeCuvettesInThermostate,
                    ModulIndex.MeasurementGuide_PutProbeInChannel,
                    ModulIndex.MTK_setReferencePointMarker,
                    ModulIndex.MTK_Measurement,
                    ModulIndex.MTK_AnalyseResults,
                    ModulIndex.MTK_waitFiveMinutes,
                    ModulIndex.MTK_GenerateReport,
                };
        #endregion


        /// <summary>
        /// controls the navigation for the measurement guide forward
        /// </summary>
        public static ModulIndex GetNextModuleIndexForMeasurementGuide(ModulIndex currentIndex, TestMethod currentMethod)
        {
            ModulIndex[] moduleList = null;
            ModulIndex nextModuleIndex;

            // The default branch sends unknown methods to the custom list, so moduleList is never
            // null when the loop runs.
            switch (currentMethod)
            {
                case TestMethod.CTM034:
                    moduleList = MeasurementGuideModuleListCTM034;
                    break;
                case TestMethod.EPA:
                    moduleList = MeasurementGuideModuleListEPA;
                    break;
                case TestMethod.ASTM6522:
                    moduleList = MeasurementGuideModuleListASTM6522;
                    break;
                case TestMethod.UserDefined:
                    moduleList = MeasurementGuideModuleListCustom;
                    break;
                default:
                    moduleList = MeasurementGuideModuleListCustom;
                    break;
            }

            // This is the result when currentIndex is the last entry or is not in the list, so
            // moving forward from MTK_GenerateReport wraps to the first screen.
            nextModuleIndex = ModulIndex.MeasurementGuide_CheckComputerdata;

            // The loop stops one short of the end so that i + 1 stays in range, and the first
            // match wins. Example: for EPA, MTK_Measurement is at position 4, so this returns
            // MTK_AnalyseResults. For CTM034 the same screen is at position 3, so it returns
            // MTK_waitFiveMinutes.
            for (int i = 0; i < moduleList.Length - 1; i++)
            {
                if (moduleList[i] == currentIndex)
                {
                    nextModuleIndex = moduleList[i + 1];
                    break;
                }
            }

            return nextModuleIndex;
        }

        /// <summary>
        /// controls the navigation for the measurement guide backwards
        /// </summary>
        public static ModulIndex GetPreviousModuleIndexForMeasurementGuide(ModulIndex currentIndex, TestMethod currentMethod)
        {
            ModulIndex[] moduleList = null;
            ModulIndex previousModuleIndex;

            switch (currentMethod)
            {
                case TestMethod.CTM034:
                    moduleList = MeasurementGuideModuleListCTM034;
                    break;
                case TestMethod.EPA:
                    moduleList = MeasurementGuideModuleListEPA;
                    break;
                case TestMethod.ASTM6522:
                    moduleList = MeasurementGuideModuleListASTM6522;
                    break;
                case TestMethod.UserDefined:
                    moduleList = MeasurementGuideModuleListCustom;
                    break;
                default:
                    moduleList = MeasurementGuideModuleListCustom;
                    break;
            }

            // As in the forward direction, the first screen or a screen not in the list leads back
            // to CheckComputerdata.
            previousModuleIndex = ModulIndex.MeasurementGuide_CheckComputerdata;

            // The loop starts at 1 so that i - 1 stays in range. Example: for ASTM6522,
            // MTK_setReferencePointMarker is at position 3, so this returns
            // MeasurementGuide_PutProbeInChannel.
            for (int i = 1; i < moduleList.Length; i++)
            {
                if (moduleList[i] == currentIndex)
                {
                    previousModuleIndex = moduleList[i - 1];
                    break;
                }
            }

            return previousModuleIndex;
        }
    }
}
