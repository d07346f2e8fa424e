using System;
using System.Collections.Generic;
using System.Globalization;
using BrateVan;

namespace BrateVan.Plugin
{
    /// <summary>
    /// This report plugin calculates the values for a HeatingCheck measurement
    /// (Measurement-Type 3010).
    /// 
    /// The plugin is called by the Obbera Report Application, when a
    /// measurement object of type HeatingCheck is created. This plugin
    /// calculates the result of the measurement: The result is an output table
    /// with values which are to be found in the report template.
    /// </summary>
    public class HeatingCheck : BrateVanPlugin
    {
        /// <summary>
        /// Points for heat producer
        /// </summary>
        private int m_iPunkteWaermeerzeuger;

        /// <summary>
        /// Points for heat distribution
        /// </summary>
        private int m_iPunkteWaermeverteilung;
        
        /// <summary>
        /// Points for heat transfer
        /// </summary>
        private int m_iPunkteWaermeuebergabe;

        /// <summary>
        /// This field collects the recommendations which are added to the
        /// report in GetValues.
        /// </summary>
        private string m_strEmpfehlung;

        public override int MeasureType { get { return 3010; } }

        /// <summary>
        /// Returns the text with the given number in the current language
        /// (Czech or German).
        /// </summary>
        /// <param name="iNumber">Number of the text</param>
        /// <returns>The text, or a placeholder if the text is not available.</returns>
        private string TEXT(int iNumber)
        {
            // Selection uses CurrentCulture, not CurrentUICulture, so regional format settings
            // decide the language.
            int iCurLCID = CultureInfo.CurrentCulture.LCID;
            switch (iCurLCID)
            {
                case 1029:
                    switch (iNumber)
                    {
                        case 1: return "Systém vytápění byl ohodnocen více než 20 body. Kotel by se měl vyměnit. Pokud topíte plynem nebo olejem, při výměně upřednostněte kondenzační kotel.";
                        case 2: return "Výroba tepla: 1 bod";
                        case 3: return "Výroba tepla";
                        case 4: return "body";
                        case 5: return "Rozvod tepla: 1 bod";
                        case 6: return "Rozvod tepla";
                        case 7: return "Předání tepla: 1 bod";
                        case 8: return "Předání tepla";
                        case 9: return "Vaše zařízení: 1 bod";
                        case 10: return "Vaše zařízení";
                        case 11: return "do 1977";
                        case 12: return "po 2002";
                        case 20: return "Topný olej";
                        case 21: return "Zemní plyn";
                        case 22: return "LPG";
                        case 23: return "Pelety";
                        case 30: return "Řadový dům koncový";
                        case 31: return "Řadový dům";
                        case 32: return "Jednogenerační rodinný dům";
                        case 33: return "Vícegenerační rodinný dům";
                        case 40: return "s TUV";
                        case 41: return "bez TUV";
                        case 42: return "nezávislý na vzduchu z místnosti";
                        case 43: return "závislý na vzduchu z místnosti";
                        case 44: return "Kotel centrálního vytápění";
                        case 45: return "Vytápění jednotlivých místností";
                        case 50: return "Komínová ztráta zařízení je velká. To je zpravidla důsledek nevyčištěného nebo vadného kotle, na kterém by měla být provedena údržba.";
                        case 51: return "Ztráta povrchem kotle je relativní vysoká. Zkontrolujte izolaci kotle a velikost průduchů do venkovního prostoru.";
                        case 60: return "Tepelné ztráty";
                        case 61: return "Tepelné ztráty (odhad)";
                        case 62: return "Kotel je předimenzovaný. Při modernizaci kotle použijte kotel se správným výkonem. K tomu je potřeba provést výpočet tepelných ztrát.";
                        case 63: return "Ventilační ztráta zařízení je moc velká. Zkontrolujte komínovou klapku.";
                        case 64: return "Zařízení není provozováno s moderním regulačním zařízením, pouze s kotlovým termostatem. Doporučujeme výměnu kotle.";
                        case 65: return "Zařízení není hydraulicky seřízeno. Doporučujeme použít regulátor objemového průtoku.";
                        case 66: return "Zařízení není hydraulicky seřízeno. Doporučujeme provést hydraulické seřízení.";
                        case 67: return "Zařízení není hydraulicky seřízeno. Doporučujeme provést hydraulické seřízení. Eventuálně dovybavení termostatickými ventily s přednastavením nebo omezovače průtoku s regulátorem diferenčního tlaku mezi větvemi.";
                        case 70: return "Čerpadlo není regulované a je předimenzované. Doporučujeme správně nastavit čerpadlo (přepnout je na jiný stupeň výkonu) nebo jej nahradit elektronicky regulovaným čerpadlem s energetické třídy A.";
                        case 71: return "Čerpadlo není regulované. V případě výměny jej nahraďte elektronicky regulovaným čerpadlem s energetické třídy A.";
                        case 72: return "Čerpadlo je nastavené příliš vysoko. Proveďte jeho přenastavení a hydraulické seřízení.";
                        case 80: return "Potrubí je nedostatečně nebo úplně neizolované. Doporučujeme provést zaizolování, odpovídající požadavkům na úspory energie (EnEV).";
                        case 81: return "Topná tělesa nejsou časově regulovaná. Doporučujeme namontovat nové termostatické ventily nebo prostorový termostat s časovým programováním, popř. ve spojení s omezovačem objemového průtoku.";
                        case 82: return "Pro podlahové vytápění doporučujeme použití prostorového termostatu, případně s časovým programováním.";
                    }
                    break;
                case 1031:
                    switch (iNumber)
                    {
                        case 1: return "Der Wärmeerzeuger der Anlage hat mehr als 20 Punkte. Eventuell ist ein Kesseltausch sinnvoll. Bei einem Austausch sollte bei Öl oder Gas ein Brennwertkessel eingesetzt werden.";
                        case 2: return "Wärmeerzeuger: 1 Punkt";
                        case 3: return "Wärmeerzeuger";
                        case 4: return "Punkte";
                        case 5: return "Wärmeverteilung: 1 Punkt";
                        case 6: return "Wärmeverteilung";
                        case 7: return "Wärmeübergabe: 1 Punkt";
                        case 8: return "Wärmeübergabe";
                        case 9: return "Ihre Anlage: 1 Punkt";
                        case 10: return "Ihre Anlage";
                        case 11: return "bis 1977";
                        case 12: return "ab 2002";
                        case 20: return "Heizöl";
                        case 21: return "Erdgas";
                        case 22: return "Flüssiggas";
                        case 23: return "Pellets";
                        case 30: return "Reihenendhaus";
                        case 31: return "Reihenhaus";
                        case 32: return "Einfamilienhaus";
                        case 33: return "Mehrfamilienhaus";
                        case 40: return "mit Brauchwasser";
                        case 41: return "ohne Brauchwasser";
                        case 42: return "raumluftunabhängig";
                        case 43: return "raumluftabhängig";
                        case 44: return "Zentralheizkessel";
                        case 45: return "Einzelraumheizung";
                        case 50: return "Die Abgasverluste der Anlage sind hoch. Dies ist in der Regel die Folge von einem verschmutzten bzw. defekten Wärmeerzeuger, der gewartet bzw. Instand gesetzt werden sollte.";
                        case 51: return "Der Oberflächenverlust des Kessels ist relativ hoch. Prüfen Sie die Kesseldämmung und Größe der Öffnungen ins Freie.";
                        case 60: return "Heizlast";
                        case 61: return "Heizlast (Abschätzung)";
                        case 62: return "Der Kessel ist überdimensioniert. Bei einer Modernisierung ist ein korrekt dimensionierter Kessel einzusetzen. Dazu ist eine Heizlastberechnung erforderlich.";
                        case 63: return "Die Ventilationsverluste der Anlage sind hoch. Prüfen Sie daher den Einbau einer Abgasklappe.";
                        case 64: return "Die Anlage verfügt nicht über eine zeitgemäße Regeleinrichtung, sondern nur über einen Kesselthermostat. Wir empfehlen daher den Austausch des Kessels.";
                        case 65: return "Die Anlage ist nicht hydraulisch abgeglichen. Wir empfehlen die Nachrüstung von Volumenstromregler.";
                        case 66: return "Die Anlage ist nicht hydraulisch abgeglichen. Wir empfehlen die Durchführung eines hydraulischen Abgleichs.";
                        case 67: return "Die Anlage ist nicht hydraulisch abgeglichen.  Wir empfehlen die Durchführung eines hydraulischen Abgleichs. Eventuell ist die Nachrüstung von Thermostatventilen mit Voreinstellung oder begrenzenden Ventileinsätzen in Verbindung mit Strangdifferenzdruckreglern sinnvoll.";
                        case 70: return "Die Pumpe ist ungeregelt und überdimensioniert. Es ist sinnvoll, die Pumpe korrekt einzustellen (Umschaltung auf andere Leistungsstufe) oder durch eine elektronische geregelte Pumpe der Energieeffinzienzklasse A zu ersetzen.";
                        case 71: return "Die Pumpe ist ungeregelt. Bei einem in Zukunft notwendigen Ersatz ist eine elektronisch geregelte Pumpe der Energieeffizienzklasse A zu empfehlen.";
                        case 72: return "Die Pumpe ist zu hoch eingestellt. Diese sollte korrekt eingestellt werden und ein hydraulischer Abgleich durchgeführt werden.";
                        case 80: return "Die Rohrleitungen sind nur mäßig oder gar nicht gedämmt. Wir empfehlen eine nachträgliche Dämmung entsprechend der Energieeinsparverordnung (EnEV).";
                        case 81: return "Die Regelung der Heizkörper ist nicht zeitgemäß. Wir empfehlen den Einbau neuer Thermostatventile oder Regler mit Zeitprogramm, ggf. in Verbindung mit einem Ventil mit Massenstrombegrenzung.";
                        case 82: return "Für die Fussbodenheizung empfehlen wir den Einbau von Einzelraumregler, ggf. mit Zeitprogramm.";
                    }
                    break;
            }
            // Returned for a number missing from the table of the current language. Every number
            // used must exist in both tables.
            return "*** text missing ***";
        }

        /// <summary>
        /// Gets the plugin function called by the ReportEngine when
        /// a HeatingCheck object is found.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <returns>Generated data which is to be inserted to the
        /// document for every measured value of the red xml source
        /// document.</returns>
        public override Dictionary<string, string> GetValues(Dictionary<string, string> dictInput)
        {                       
            string strTemp = string.Empty;

            // Any other culture returns null instead of a table, so TEXT's placeholder can only
            // appear for a number missing from one of the two tables.
            int iCurLCID = CultureInfo.CurrentCulture.LCID;
            // not supported languages
            if (iCurLCID != 1031 && iCurLCID != 1029)
                return null;

            // init member variables
            m_strEmpfehlung = string.Empty;
            // These fields carry totals between the steps, so a second call on the same instance
            // has to start again from zero.
            m_iPunkteWaermeerzeuger = 0;
            m_iPunkteWaermeverteilung = 0;
            m_iPunkteWaermeuebergabe = 0;

            // this is the final result
            Dictionary<string, string> dictOutput = new Dictionary<string, string>();

            // Each step adds its own output keys with Dictionary.Add, which throws on a duplicate
            // key. A key must therefore be written by exactly one step and only once.
            Baujahr(dictInput, dictOutput);
            Waermeschutzstandard(dictInput, dictOutput);
            BeheizbareNutzflaeche(dictInput, dictOutput);
            Gebaeudeart(dictInput, dictOutput);
            HerstellerTyp(dictInput, dictOutput);
            Brennstoff(dictInput, dictOutput);
            Anlagenart(dictInput, dictOutput);
            Betriebsweise(dictInput, dictOutput);
            Feuerstaettenart(dictInput, dictOutput);
            Abgasverlust(dictInput, dictOutput);
            Oberflaechenverlust(dictInput, dictOutput);
            Ventilationsverlust(dictInput, dictOutput);
            Kesselueberdimensionierung(dictInput, dictOutput);
            Brennwert(dictInput, dictOutput);
            Regelung(dictInput, dictOutput);

            // This check must follow every step that adds generator points (Abgasverlust through
            // Regelung). Points added after it would not be considered. The paragraph lands in the
            // recommendation text after those steps' own paragraphs.
            if (m_iPunkteWaermeerzeuger >= 20)
                AddEmpfehlung(TEXT(1)); // Systém vytápění byl ohodnocen více než 20 body...

            dictOutput.Add("Heizungscheck.PunkteWaermeerzeuger", m_iPunkteWaermeerzeuger.ToString());
            // A total of exactly 1 uses the singular text. Every other total, including 0, is
            // written as "label: n points" in the current language.
            if (m_iPunkteWaermeerzeuger == 1)
                dictOutput.Add("Heizungscheck.PunkteWaermeerzeugerText", TEXT(2));
            else
                dictOutput.Add("Heizungscheck.PunkteWaermeerzeugerText", TEXT(3) + ": " +
                    m_iPunkteWaermeerzeuger.ToString() + " " + TEXT(4));

            HydraulischerAbgleich(dictInput, dictOutput);
            Pumpe(dictInput, dictOutput);
            Rohrleitungsdaemmung(dictInput, dictOutput);

            dictOutput.Add("Heizungscheck.PunkteWaermeverteilung", m_iPunkteWaermeverteilung.ToString());
            if (m_iPunkteWaermeverteilung == 1)
                dictOutput.Add("Heizungscheck.PunkteWaermeverteilungText", TEXT(5));
            else
                dictOutput.Add("Heizungscheck.PunkteWaermeverteilungText", TEXT(6) + ": " +
                    m_iPunkteWaermeverteilung.ToString() + " " + TEXT(4));

            Heizkoerper(dictInput, dictOutput);
            Fussbodenheizung(dictInput, dictOutput);

            dictOutput.Add("Heizungscheck.PunkteWaermeuebergabe", m_iPunkteWaermeuebergabe.ToString());
            if (m_iPunkteWaermeuebergabe == 1)
                dictOutput.Add("Heizungscheck.PunkteWaermeuebergabeText", TEXT(7));
            else
                dictOutput.Add("Heizungscheck.PunkteWaermeuebergabeText", TEXT(8) + ": " +
                    m_iPunkteWaermeuebergabe.ToString() + " " + TEXT(4));


            int iPunkteSumme = m_iPunkteWaermeerzeuger + m_iPunkteWaermeverteilung + m_iPunkteWaermeuebergabe;
            dictOutput.Add("Heizungscheck.PunkteSumme", iPunkteSumme.ToString());
            if (iPunkteSumme == 1)
                dictOutput.Add("Heizungscheck.PunkteSummeText", TEXT(9));
            else
                dictOutput.Add("Heizungscheck.PunkteSummeText", TEXT(10) + ": " +
                    iPunkteSumme.ToString() + " " + TEXT(4));

            // Each recommendation ends with two line breaks. All trailing breaks are stripped so
            // the last paragraph has no blank lines after it. An empty text stays empty.
            while (m_strEmpfehlung.EndsWith(Environment.NewLine))
            {
                int iSepLen = Environment.NewLine.Length;
                int iEmpfLen = m_strEmpfehlung.Length;
                m_strEmpfehlung = m_strEmpfehlung.Substring(0, iEmpfLen - iSepLen);
            }

            dictOutput.Add("Heizungscheck.Empfehlung", m_strEmpfehlung);
            TextSeite3(dictInput, dictOutput);
        
            return dictOutput;
        }

        /// <summary>
        /// Adds a new paragraph to the recommendations of the measurement.
        /// </summary>
        /// <param name="strEmpfehlung"></param>
        private void AddEmpfehlung(string strEmpfehlung)
        {
            // The two line breaks leave a blank line between paragraphs. GetValues removes the
            // trailing ones.
            m_strEmpfehlung += strEmpfehlung + Environment.NewLine + Environment.NewLine;
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method joins the texts 'Bemerkungen' and 'Schlussformel' 
        /// and writes them into field "Heizungscheck.TextSeite3" of the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void TextSeite3(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strOutput = string.Empty;
            string strInput = string.Empty;
            // If Bemerkungen is missing but Schlussformel is present, the text starts with two
            // line breaks. The key is always written, as an empty string when both inputs are
            // missing.
            if (dictInput.TryGetValue("Bemerkungen", out strInput))
                strOutput = strInput;
            if (dictInput.TryGetValue("Schlussformel", out strInput))
                strOutput += Environment.NewLine + Environment.NewLine + strInput;
            dictOutput.Add("Heizungscheck.TextSeite3", strOutput);
        }

        /// <summary>
        /// Returns true if the value a field in the input table is 1 (then the check
        /// mark is set).
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="strField">Key into the dictInput input table</param>
        /// <returns></returns>
        private bool IsChecked(Dictionary<string, string> dictInput, string strField)
        {
            string strValue = string.Empty;
            // Only the exact string "1" counts as checked. Values such as "true" or " 1" do not.
            if (dictInput.TryGetValue(strField, out strValue) && strValue == "1")
                return true;
            
            return false;
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method copies the property "Baujahr" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Baujahr(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Baujahr";
            if (dictInput.TryGetValue("Baujahr", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the property "Waermeschutzstandard" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Waermeschutzstandard(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Waermeschutzstandard";
            // The first checked box wins, from oldest to newest. When none is checked, no key is
            // written.
            if (dictInput.TryGetValue("Waermeschutzstandard1977", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(11));
            else if (dictInput.TryGetValue("Waermeschutzstandard1978", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, "1978 - 1983");
            else if (dictInput.TryGetValue("Waermeschutzstandard1984", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, "1984 - 1994");
            else if (dictInput.TryGetValue("Waermeschutzstandard1995", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, "1995 - 2001");
            else if (dictInput.TryGetValue("Waermeschutzstandard2002", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(12));
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the property "Brennstoff" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Brennstoff(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Brennstoff";
            if (dictInput.TryGetValue("BrennstoffHeizoel", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(20));
            else if (dictInput.TryGetValue("BrennstoffErdgas", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(21));
            else if (dictInput.TryGetValue("BrennstoffFluessiggas", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(22));
            else if (dictInput.TryGetValue("BrennstoffPellets", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(23));
            else if (dictInput.TryGetValue("BrennstoffSonstiger", out strValue) && strValue == "1" &&
                    dictInput.TryGetValue("BrennstoffSonstigerText", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method copies the property "Nutzflaeche" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void BeheizbareNutzflaeche(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Nutzflaeche";
            if (dictInput.TryGetValue("Nutzflaeche", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method copies the property "Gebaeudeart" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Gebaeudeart(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Gebaeudeart";
            if (dictInput.TryGetValue("GebaeudeREH", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(30));
            else if (dictInput.TryGetValue("GebaeudeRH", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(31));
            else if (dictInput.TryGetValue("GebaeudeEFH", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(32));
            else if (dictInput.TryGetValue("GebaeudeMFH", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(33));
            else if (dictInput.TryGetValue("GebaeudeNWG", out strValue) && strValue == "1" &&
                    dictInput.TryGetValue("GebaeudeartSonstiges", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method copies the properties "Hersteller" and "Errichtung" into the output table.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void HerstellerTyp(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strErg = string.Empty;

            string strOutName = "Heizungscheck.HerstellerTyp";
            // A missing Hersteller starts the result empty.
            if (dictInput.TryGetValue("Hersteller", out strValue))
                strErg = strValue;
            if (dictInput.TryGetValue("Errichtung", out strValue))
            {
                // The separator is added only when Hersteller gave non-empty text, so "Errichtung"
                // alone appears without a leading comma.
                if (strErg.Length > 0)
                    strErg += ", ";
                strErg += strValue;
            }
            // The key is always written, as an empty string when both inputs are missing.
            dictOutput.Add(strOutName, strErg);
        }

        /**
         *  Called by method GetValues().
         *  
         *  This method writes the result of the plugin. The result is
         *  inserted to the report template using this.
         */
        private void Anlagenart(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;
            string strOutName = "Heizungscheck.Anlagenart";

            // BrauchwasserJa is also read by Kesselueberdimensionierung, where it decides whether
            // the size check applies.
            if (dictInput.TryGetValue("BrauchwasserJa", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(40));
            else if (dictInput.TryGetValue("BrauchwasserNein", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(41));
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Betriebsweise(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;

            string strOutName = "Heizungscheck.Betriebsweise";
            // Free text is used only when the "other" box is checked and the text is present.
            // Otherwise no key is written.
            if (dictInput.TryGetValue("BetriebsweiseRaumluftunabhaengig", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(42));
            else if (dictInput.TryGetValue("BetriebsweiseRaumluftabhaengig", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(43));
            else if (dictInput.TryGetValue("BetriebsweiseSonstiges", out strValue) && strValue == "1" &&
                    dictInput.TryGetValue("BetriebsweiseSonstigesText", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Feuerstaettenart(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;

            string strOutName = "Heizungscheck.Feuerstaettenart";
            if (dictInput.TryGetValue("FeuerstaetteZentralheizkessel", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(44));
            else if (dictInput.TryGetValue("FeuerstaetteEinzelgeraet", out strValue) && strValue == "1")
                dictOutput.Add(strOutName, TEXT(45));
            else if (dictInput.TryGetValue("FeuerstaetteSonstiges", out strValue) && strValue == "1" &&
                    dictInput.TryGetValue("FeuerstaetteSonstigeText", out strValue))
                dictOutput.Add(strOutName, strValue);
        }

        /// <summary>
        /// Enters the 'Abgasverlust' (flue gas loss) in the output table. Points for 
        /// heat production are added to the sum of points. 
        /// Additionally some text is written to the recommendation text.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Abgasverlust(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strInput = string.Empty;

            string strOutName = "Heizungscheck.Abgasverlust";
            if (dictInput.TryGetValue("Abgasverlust", out strInput))
            {
                float fLuftzahl = 0.0F;
                // The parse uses the current culture, so under German or Czech settings "5,5" is
                // read as 5.5. If parsing fails the value stays 0, which clamps to 0 points, and
                // "0" is still written.
                float.TryParse(strInput, out fLuftzahl);

                // Points rise linearly from 0 at a value of 1 to 15 at a value of 12, since
                // 1.3636364 is 15/11. Example: "5" gives 1.3636364 * 4 = 5.45 points.
                float fPunkte = 1.3636364F * (fLuftzahl - 1.0F);
                if (fPunkte < 0.0F)
                    fPunkte = 0.0F;
                if (fPunkte > 15.0F)
                    fPunkte = 15.0F;

                // fPunkte is already clamped to 0..15, so adding 0.5 and truncating rounds half
                // up. Example: 5.45 + 0.5 = 5.95, which becomes 5; 5.5 would become 6.
                int iPunkteWaermererzeuger = (int)(fPunkte + 0.5F);
                m_iPunkteWaermeerzeuger += iPunkteWaermererzeuger;
                dictOutput.Add(strOutName, iPunkteWaermererzeuger.ToString());

                // 10 points means fPunkte reached at least 9.5, which is an input of about 7.97 or
                // more.
                if (iPunkteWaermererzeuger >= 10)
                    AddEmpfehlung(TEXT(50)); // Komínová ztráta zařízení je velká...
            }
        }

        /// <summary>
        /// Gets the value of a floating-point input a dictInput. The value is returned
        /// if found, otherwise the default is returned.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="strField">Key into the dictInput input table</param>
        /// <param name="fDefaultValue">Default value returned if the dictInput value is not found.</param>
        /// <returns></returns>
        private float GetFloatValue(Dictionary<string, string> dictInput, string strField, float fDefaultValue)
        {
            float fResult = fDefaultValue;
            string strTmp = string.Empty;
            if (dictInput.TryGetValue(strField, out strTmp))
            {
                try
                {
                    // float.Parse uses the current culture, so "1,5" parses under German or Czech
                    // settings. A missing, unparseable or null value returns the default.
                    fResult = float.Parse(strTmp);
                }
                catch { }
            }
            return fResult;
        }

        /// <summary>
        /// Enters the 'Oberflaechenverlust' (surface loss) in the output table. Points for 
        /// heat production are added to the sum of points.Additionally some text is written 
        /// to the recommendation text.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Oberflaechenverlust(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strInput = string.Empty;
            // A measured loss is used as it stands and skips the calculation from boiler
            // dimensions and surface temperatures. A missing or unparseable value counts as 0,
            // which yields 0 points.
            if (dictInput.TryGetValue("OberflaechenverlustGemessen", out strInput) && strInput == "1")
            {
                float fQSurf = GetFloatValue(dictInput, "Oberflaechenverlust", 0.0f);
                SetOberflaechenverluste(dictOutput, fQSurf);
                return;
            }

            float fTempRaum = GetFloatValue(dictInput, "Raumtemperatur", 0.0f);
            float fNennwaerme = GetFloatValue(dictInput, "Nennwärmeleistung", 0.0f);
            // Without a nonzero rated output, no loss is written and no points are added. The
            // later division relies on this return to avoid dividing by zero.
            if (fNennwaerme == 0.0f)
                return;

            float fQArea = 0.0f;
            fQArea += QArea(dictInput, "Hoehe", "Tiefe", "TempLinks", fTempRaum);
            fQArea += QArea(dictInput, "Hoehe", "Tiefe", "TempRechts", fTempRaum);
            fQArea += QArea(dictInput, "Breite", "Tiefe", "TempDeckel", fTempRaum);
            fQArea += QArea(dictInput, "Breite", "Tiefe", "TempBoden", fTempRaum);
            // The front and back faces are each split into an upper and a lower half. Each half
            // has its own temperature, so it covers half of Hoehe * Breite.
            fQArea += 0.5f * QArea(dictInput, "Hoehe", "Breite", "TempVorneOben", fTempRaum);
            fQArea += 0.5f * QArea(dictInput, "Hoehe", "Breite", "TempVorneUnten", fTempRaum);
            fQArea += 0.5f * QArea(dictInput, "Hoehe", "Breite", "TempRueckOben", fTempRaum);
            fQArea += 0.5f * QArea(dictInput, "Hoehe", "Breite", "TempRueckUnten", fTempRaum);

            try
            {
                // The summed surface losses are scaled by 0.00001 and divided by the rated output.
                // This puts them on the same scale as a measured value, so SetOberflaechenverluste
                // applies one scoring to both paths.
                fQArea = 0.00001f * fQArea / fNennwaerme;
                SetOberflaechenverluste(dictOutput, fQArea);
            }
            catch { }
        }

        /// <summary>
        /// Calculates the heat loss of one surface of the boiler.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="strDim1">Key into the dictInput input table</param>
        /// <param name="strDim2">Key into the dictInput input table</param>
        /// <param name="strTemp">Key into the dictInput input table</param>
        /// <param name="fTempRaum"></param>
        /// <returns></returns>
        private float QArea(Dictionary<string, string> dictInput, string strDim1, string strDim2, string strTemp, float fTempRaum)
        {
            try
            {
                // A missing surface temperature falls back to the room temperature. The (fTemp -
                // fTempRaum) factor then makes that surface contribute 0.
                float fTemp = GetFloatValue(dictInput, strTemp, fTempRaum);
                // The coefficient is a cubic in the surface temperature, and only the surface
                // temperature, not the room temperature.
                float fPW = 0.0000010847f * fTemp * fTemp * fTemp - 0.00045351f * fTemp * fTemp + 0.11121f * fTemp + 5.5739f;
                // A missing or unparseable dimension reads as 0, so that surface adds nothing.
                return fPW * GetFloatValue(dictInput, strDim1, 0f) * GetFloatValue(dictInput, strDim2, 0f) * (fTemp - fTempRaum);
            }
            catch { }

            return 0f;
        }

        /// <summary>
        /// Sets the final 'Oberflaechenverluste' (surface loss) to the output table. 
        /// Points for heat production are added to the sum of points. Additionally 
        /// some text is written to the recommendation text.
        /// </summary>
        /// <param name="dictOutput">output table</param>
        /// <param name="fQSurf"></param>
        private void SetOberflaechenverluste(Dictionary<string, string> dictOutput, float fQSurf)
        {
            try
            {
                // Points rise linearly from 0 at a loss of 1 to 8 at a loss of 4, since 2.6666667
                // is 8/3. Example: 2.0 gives 2.67 points, which rounds to 3.
                float fPunkte = 2.6666667F * (fQSurf - 1.0F);
                if (fPunkte < 0.0F)
                    fPunkte = 0.0F;
                if (fPunkte > 8.0F)
                    fPunkte = 8.0F;

                // Rounds half up. The value is clamped to 0..8 first, so truncation never meets a
                // negative number.
                int iPunkte = (int)(fPunkte + 0.5F);
                m_iPunkteWaermeerzeuger += iPunkte;
                dictOutput.Add("Heizungscheck.Oberflaechenverlust", iPunkte.ToString());

                // 2 points needs fPunkte of at least 1.5, which is a loss of about 1.5625 or more.
                if (iPunkte >= 2)
                    AddEmpfehlung(TEXT(51)); // Ztráta povrchem kotle je relativní vysoká...
            }
            catch { }
        }

        /// <summary>
        /// Enters the 'Kesselüberdimensionierung' (oversized boiler) 
        /// in the output table. Points for heat production are added to the sum of points. 
        /// Additionally some text is written to the recommendation text.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Kesselueberdimensionierung(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            // The array starts as all zeros. If no Waermeschutzstandard box is checked, fQHeiz
            // stays 0, and the estimated branch then never awards points.
            float[] fVerbrauchswert = new float[8];
            float fNutzflaeche = GetFloatValue(dictInput, "Nutzflaeche", 0f);       // m²
            float fHeizlastBekannt = GetFloatValue(dictInput, "HeizlastBekannt", 0f); // W
            float fNennwaerme = GetFloatValue(dictInput, "Nennwärmeleistung", 0f); // kW
            // The first checked standard wins, in the same oldest-to-newest order used by
            // Waermeschutzstandard. This keeps the table consistent with the text shown in the
            // report.
            if (IsChecked(dictInput, "Waermeschutzstandard1977"))
            {
                fVerbrauchswert[0] = 16.0F; // W/m²
                fVerbrauchswert[1] = 24.0F;
                fVerbrauchswert[2] = 32.0F;
                fVerbrauchswert[3] = 47.0F;
                fVerbrauchswert[4] = 75.0F;
                fVerbrauchswert[5] = 150.0F;
                fVerbrauchswert[6] = 280.0F;
                fVerbrauchswert[7] = 420.0F;
            }
            else if (IsChecked(dictInput, "Waermeschutzstandard1978"))
            {
                fVerbrauchswert[0] = 11.0F; // W/m²
                fVerbrauchswert[1] = 17.0F;
                fVerbrauchswert[2] = 23.0F;
                fVerbrauchswert[3] = 33.0F;
                fVerbrauchswert[4] = 53.0F;
                fVerbrauchswert[5] = 105.0F;
                fVerbrauchswert[6] = 200.0F;
                fVerbrauchswert[7] = 280.0F;
            } 
            else if (IsChecked(dictInput, "Waermeschutzstandard1984"))
            {
                fVerbrauchswert[0] = 10.0F; // W/m²
                fVerbrauchswert[1] = 14.0F;
                fVerbrauchswert[2] = 19.0F;
                fVerbrauchswert[3] = 28.0F;
                fVerbrauchswert[4] = 45.0F;
                fVerbrauchswert[5] = 90.0F;
                fVerbrauchswert[6] = 170.0F;
                fVerbrauchswert[7] = 240.0F;
            }
            else if (IsChecked(dictInput, "Waermeschutzstandard1995"))
            {
                fVerbrauchswert[0] = 7.0F; // W/m²
                fVerbrauchswert[1] = 10.0F;
                fVerbrauchswert[2] = 13.0F;
                fVerbrauchswert[3] = 19.0F;
                fVerbrauchswert[4] = 30.0F;
                fVerbrauchswert[5] = 60.0F;
                fVerbrauchswert[6] = 115.0F;
                fVerbrauchswert[7] = 170.0F;
            }
            else if (IsChecked(dictInput, "Waermeschutzstandard2002"))
            {
                fVerbrauchswert[0] = 5.0F; // W/m²
                fVerbrauchswert[1] = 7.0F;
                fVerbrauchswert[2] = 9.0F;
                fVerbrauchswert[3] = 13.0F;
                fVerbrauchswert[4] = 20.0F;
                fVerbrauchswert[5] = 38.0F;
                fVerbrauchswert[6] = 70.0F;
                fVerbrauchswert[7] = 120.0F;
            }

            float fQHeiz = fVerbrauchswert[0];
            // The table is interpolated linearly between the area breakpoints 100, 150, 200, 300,
            // 500, 1000 and 2000. Below 100 the first entry applies. From 2000 upward the last
            // segment is extrapolated with no upper limit. Example, 1977 standard at 125: (24 -
            // 16) * 25 / 50 + 16 = 20.
            if (fNutzflaeche >= 100.0F)
            {
                if (fNutzflaeche < 150.0F)
                    fQHeiz = (fVerbrauchswert[1] - fVerbrauchswert[0]) * (fNutzflaeche - 100.0F) / 50.0F + fVerbrauchswert[0];
                else if (fNutzflaeche < 200.0F)
                    fQHeiz = (fVerbrauchswert[2] - fVerbrauchswert[1]) * (fNutzflaeche - 150.0F) / 50.0F + fVerbrauchswert[1];
                else if (fNutzflaeche < 300.0F)
                    fQHeiz = (fVerbrauchswert[3] - fVerbrauchswert[2]) * (fNutzflaeche - 200.0F) / 100.0F + fVerbrauchswert[2];
                else if (fNutzflaeche < 500.0F)
                    fQHeiz = (fVerbrauchswert[4] - fVerbrauchswert[3]) * (fNutzflaeche - 300.0F) / 200.0F + fVerbrauchswert[3];
                else if (fNutzflaeche < 1000.0F)
                    fQHeiz = (fVerbrauchswert[5] - fVerbrauchswert[4]) * (fNutzflaeche - 500.0F) / 500.0F + fVerbrauchswert[4];
                else if (fNutzflaeche < 2000.0F)
                    fQHeiz = (fVerbrauchswert[6] - fVerbrauchswert[5]) * (fNutzflaeche - 1000.0F) / 1000.0F + fVerbrauchswert[5];
                else
                    fQHeiz = (fVerbrauchswert[7] - fVerbrauchswert[6]) * (fNutzflaeche - 2000.0F) / 1000.0F + fVerbrauchswert[6];

            }

            int iPunkteUeberdimensionierung = 0;
            if (fHeizlastBekannt > 0.0F)
            {
                // "F0" formats with no decimals in the current culture.
                dictOutput.Add("Heizungscheck.Heizlast", fHeizlastBekannt.ToString("F0"));
                dictOutput.Add("Heizungscheck.HeizlastText", TEXT(60));        // Tepelné ztráty
                // A known heating load always takes precedence over the estimate. Points are only
                // considered when BrauchwasserJa is not checked or the rated output exceeds 30.
                // Example: rated output 45 against a load of 20 is a ratio of 2.25 > 1.5, which
                // gives 5 points.
                if ((!IsChecked(dictInput, "BrauchwasserJa") || fNennwaerme > 30.0F) &&
                     fNennwaerme / fHeizlastBekannt > 1.5F)
                    iPunkteUeberdimensionierung = 5;

            }
            else
            {
                dictOutput.Add("Heizungscheck.Heizlast", fQHeiz.ToString("F0"));
                dictOutput.Add("Heizungscheck.HeizlastText", TEXT(61));        // Tepelné ztráty (odhad)
                // The fQHeiz > 0 test keeps the ratio from being taken against an empty table.
                if ((!IsChecked(dictInput, "BrauchwasserJa") || fNennwaerme > 30.0F) &&
                     fQHeiz > 0.0F && fNennwaerme / fQHeiz > 1.5F)
                    iPunkteUeberdimensionierung = 5;
            }

            // This step only ever adds 0 or 5 generator points.
            m_iPunkteWaermeerzeuger += iPunkteUeberdimensionierung;

            dictOutput.Add("Heizungscheck.Kesselueberdimensionierung", iPunkteUeberdimensionierung.ToString());

            if (iPunkteUeberdimensionierung >= 5)
                AddEmpfehlung(TEXT(62)); // Kotel je předimenzovaný...
        }

        /// <summary>
        /// Enters the 'Ventilationsverlust' (losses caused by a lost air flow) in the output 
        /// table. Points for heat production are added to the sum of points. 
        /// Additionally some text is written to the recommendation text.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Ventilationsverlust(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strInput = string.Empty;

            string strOutName = "Heizungscheck.Ventilationsverlust";
            if (dictInput.TryGetValue("Ventilationsverluste", out strInput))
            {
                float fLuftzahl = 0.0F;
                float.TryParse(strInput, out fLuftzahl);

                // Points rise linearly from 0 at a value of 1 to 5 at a value of 4.5, since
                // 1.4285715 is 10/7. Example: "3" gives 2.86 points, which rounds to 3.
                float fPunkte = 1.4285715F * (fLuftzahl - 1.0F);
                if (fPunkte < 0.0F)
                    fPunkte = 0.0F;
                if (fPunkte > 5.0F)
                    fPunkte = 5.0F;

                // Rounds half up after clamping to 0..5.
                int iPunkte = (int)(fPunkte + 0.5F);
                m_iPunkteWaermeerzeuger += iPunkte;
                dictOutput.Add(strOutName, iPunkte.ToString());

                // 2 points needs fPunkte of at least 1.5, which is an input of about 2.05 or more.
                if (iPunkte >= 2)
                    AddEmpfehlung(TEXT(63)); // Ventilační ztráta zařízení je moc velká...
            }
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Brennwert(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strOutValue = "-";
            string strValue = string.Empty;
            // If both boxes are checked, BrennwertNein decides the output and adds 5 points. "-"
            // means neither box is checked.
            if (dictInput.TryGetValue("BrennwertJa", out strValue) && strValue == "1")
            {
                strOutValue = "0";
                m_iPunkteWaermeerzeuger += 0;
            }
            if (dictInput.TryGetValue("BrennwertNein", out strValue) && strValue == "1")
            {
                strOutValue = "5";
                m_iPunkteWaermeerzeuger += 5;
            }

            dictOutput.Add("Heizungscheck.Brennwert", strOutValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Regelung(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strOut = "-";
            // -1 marks "nothing checked". In that case "-" is written and no points are added.
            int iPunkte = -1;
            string strValue = string.Empty;

            // The blocks are not exclusive. A later checked box replaces iPunkte, so
            // RegelungWitterung takes precedence over RegelungRaum, which takes precedence over
            // RegelungKeine. The recommendation is still added whenever RegelungKeine is checked.
            if (dictInput.TryGetValue("RegelungKeine", out strValue ) && strValue == "1")
            {
                AddEmpfehlung(TEXT(64)); // Zařízení není provozováno s moderním regulačním zařízením...
                iPunkte = 10;
            }
            if (dictInput.TryGetValue("RegelungRaum", out strValue ) && strValue == "1")
            {
                iPunkte = 5;
                if (dictInput.TryGetValue("ZeitSteuerungRaumNein", out strValue ) && strValue == "1")
                    iPunkte += 2;
                if (dictInput.TryGetValue("EinbauRaumFalsch", out strValue ) && strValue == "1")
                    iPunkte += 2;
            }
            if (dictInput.TryGetValue("RegelungWitterung", out strValue ) && strValue == "1")
            {
                iPunkte = 0;
                if (dictInput.TryGetValue("ZeitSteuerungWitterungNein", out strValue ) && strValue == "1")
                    iPunkte += 2;
                if (dictInput.TryGetValue("EinbauWitterungFalsch", out strValue ) && strValue == "1")
                    iPunkte += 2;                
            }
            // A weather-guided control with no extra faults gives 0, which is still written as "0"
            // and not "-".
            if (iPunkte >= 0)
            {
                m_iPunkteWaermeerzeuger += iPunkte;
                strOut = iPunkte.ToString();
            }

            dictOutput.Add("Heizungscheck.Regelung", strOut);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void HydraulischerAbgleich(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strValue = string.Empty;

            string strOutValue = "-";
            
            // Every checked box adds its own points and recommendation. The output shows only the
            // value of the last checked box in this order. Example: HydAbgleich1PumpeNein and
            // HydAbgleichUber500Nein together add 14 points, two paragraphs and output "7".
            if (dictInput.TryGetValue("HydAbgleich1PumpeJa", out strValue) && strValue == "1")
            {
                strOutValue = "0";
                m_iPunkteWaermeverteilung += 0;
            }
            if (dictInput.TryGetValue("HydAbgleichUnter500Ja", out strValue) && strValue == "1")
            {
                strOutValue = "0";
                m_iPunkteWaermeverteilung += 0;
            }
            if (dictInput.TryGetValue("HydAbgleichUber500Ja", out strValue) && strValue == "1")
            {
                strOutValue = "0";
                m_iPunkteWaermeverteilung += 0;
            }
            if (dictInput.TryGetValue("HydAbgleichEinrohrJa", out strValue) && strValue == "1")
            {
                strOutValue = "3";
                m_iPunkteWaermeverteilung += 3;
            }
            if (dictInput.TryGetValue("HydAbgleichEinrohrNein", out strValue) && strValue == "1")
            {
                AddEmpfehlung(TEXT(65));
                strOutValue = "7";
                m_iPunkteWaermeverteilung += 7;
            }
            if (dictInput.TryGetValue("HydAbgleich1PumpeNein", out strValue) && strValue == "1")
            {
                AddEmpfehlung(TEXT(66));
                strOutValue = "7";
                m_iPunkteWaermeverteilung += 7;
            }
            if (dictInput.TryGetValue("HydAbgleichUnter500Nein", out strValue) && strValue == "1")
            {
                AddEmpfehlung(TEXT(66));
                strOutValue = "7";
                m_iPunkteWaermeverteilung += 7;
            }
            if (dictInput.TryGetValue("HydAbgleichUber500Nein", out strValue) && strValue == "1")
            {
                AddEmpfehlung(TEXT(67));
                strOutValue = "7";
                m_iPunkteWaermeverteilung += 7;
            }

            // "-" means no box was checked.
            dictOutput.Add("Heizungscheck.HydraulischerAbgleich", strOutValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Pumpe(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strOutValue = "-";

            // The boxes are not exclusive. Each checked box adds its points and paragraph, and the
            // output shows the last one. PumpeKorrekt sets the output to "0" but leaves points
            // added above in place.
            if (IsChecked(dictInput, "PumpeUeberdim"))
            {
                AddEmpfehlung(TEXT(70));
                strOutValue = "10";
                m_iPunkteWaermeverteilung += 10;                
            }
            if (IsChecked(dictInput, "PumpeDim"))
            {
                AddEmpfehlung(TEXT(71));
                strOutValue = "5";
                m_iPunkteWaermeverteilung += 5;
            }
            if (IsChecked(dictInput, "PumpeHoch"))
            {
                AddEmpfehlung(TEXT(72));
                strOutValue = "5";
                m_iPunkteWaermeverteilung += 5;
            }
            if (IsChecked(dictInput, "PumpeKorrekt"))
            {
                strOutValue = "0";
                m_iPunkteWaermeverteilung += 0;
            }

            dictOutput.Add("Heizungscheck.Pumpe", strOutValue);
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Rohrleitungsdaemmung(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            int iPunkte = -1;

            string strInput = string.Empty;

            // The first checked box wins. A free value is used only when RohrDaemmungSonst is
            // checked and DaemmungSonstigerWert is present.
            if (IsChecked(dictInput, "RohrDaemmungOhne"))
                iPunkte = 20;
            else if (IsChecked(dictInput, "RohrDaemmungMaessig"))
                iPunkte = 10;
            else if (IsChecked(dictInput, "RohrDaemmungEnEV"))
                iPunkte = 0;
            else if (IsChecked(dictInput, "RohrDaemmungSonst") &&
                dictInput.TryGetValue("DaemmungSonstigerWert", out strInput))
            {
                // int.Parse uses the current culture. An unparseable value leaves iPunkte at -1.
                try
                { iPunkte = int.Parse(strInput); }
                catch { }
            }

            // Nothing is written and no points are added when no box applies, or when the free
            // value is negative or unparseable. In that case the output key is absent rather than
            // "-".
            if (iPunkte >= 0)
            {
                m_iPunkteWaermeverteilung += iPunkte;
                dictOutput.Add("Heizungscheck.Rohrleitungsdaemmung", iPunkte.ToString());
                if (iPunkte >= 10)
                    AddEmpfehlung(TEXT(80)); // Potrubí je nedostatečně nebo úplně neizolované...
            }
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Heizkoerper(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            string strHandrad = string.Empty;
            string strOhneCencer = string.Empty;
            string strThermoAlt = string.Empty;
            string strThermoNeu = string.Empty;
            string strRegler = string.Empty;

            bool bEmpfehlung = false;

            string strValue = string.Empty;

            // All five outputs stay empty unless Heizkoerper is checked. Several valve types can
            // be checked at once, and their points add up.
            if (IsChecked(dictInput, "Heizkoerper"))
            {
                if (IsChecked(dictInput, "HeizkoerperHand"))
                {
                    bEmpfehlung = true;
                    strHandrad = "15";
                    m_iPunkteWaermeuebergabe += 15;
                }
                if (IsChecked(dictInput, "HeizkoerperOhneCENCER"))
                {
                    bEmpfehlung = true;
                    strOhneCencer = "10";
                    m_iPunkteWaermeuebergabe += 10;
                }
                if (IsChecked(dictInput, "HeizkoerperThermoAlt"))
                {
                    bEmpfehlung = true;
                    if (IsChecked(dictInput, "HeizkoerperUnguenstig"))
                    {
                        strThermoAlt = "8";
                        m_iPunkteWaermeuebergabe += 8;
                    }
                    else
                    {
                        strThermoAlt = "6";
                        m_iPunkteWaermeuebergabe += 6;
                    }
                }
                if (IsChecked(dictInput, "HeizkoerperThermoNeu"))
                {
                    // New thermostatic valves in a favourable position score 2 without a
                    // recommendation. Only the unfavourable case triggers the paragraph.
                    if (IsChecked(dictInput, "HeizkoerperUnguenstig"))
                    {
                        bEmpfehlung = true;
                        strThermoNeu = "4";
                        m_iPunkteWaermeuebergabe += 4;
                    }
                    else
                    {
                        strThermoNeu = "2";
                        m_iPunkteWaermeuebergabe += 2;
                    }
                }
                if (IsChecked(dictInput, "HeizkoerperRegler"))
                {
                    if (IsChecked(dictInput, "HeizkoerperUnguenstig"))
                    {
                        strRegler = "2";
                        m_iPunkteWaermeuebergabe += 2;
                    }
                    else
                    {
                        strRegler = "0";
                        m_iPunkteWaermeuebergabe += 0;
                    }
                }
            }
            // All five keys are always written, as empty strings where nothing applies, so the
            // template always finds them.
            dictOutput.Add("Heizungscheck.Handrad", strHandrad);
            dictOutput.Add("Heizungscheck.OhneCencer", strOhneCencer);
            dictOutput.Add("Heizungscheck.ThermoAlt", strThermoAlt);
            dictOutput.Add("Heizungscheck.ThermoNeu", strThermoNeu);
            dictOutput.Add("Heizungscheck.Regler", strRegler);

            // Only one paragraph is added, however many valve types triggered it.
            if (bEmpfehlung)
                AddEmpfehlung(TEXT(81));
        }

        /// <summary>
        /// Called by method GetValues().
        /// 
        /// This method writes the result of the plugin. The result is
        /// inserted to the report template using this.
        /// </summary>
        /// <param name="dictInput">Values from the document, i.e. the xml source</param>
        /// <param name="dictOutput">output table</param>
        private void Fussbodenheizung(Dictionary<string, string> dictInput, Dictionary<string, string> dictOutput)
        {
            // This key is spelled with "ß", unlike the other keys here, which use "ss". The input
            // key must match exactly.
            if (IsChecked(dictInput, "Fußbodenheizung"))
            {
                // Only the first checked option is scored, and only its key is written; the other
                // two keys are absent. Only FussbodenHand adds a recommendation.
                if (IsChecked(dictInput, "FussbodenHand"))
                {
                    dictOutput.Add("Heizungscheck.FussHand", "15");
                    m_iPunkteWaermeuebergabe += 15;
                    AddEmpfehlung(TEXT(82));
                }
                else if (IsChecked(dictInput, "FussbodenEinzel"))
                {
                    dictOutput.Add("Heizungscheck.FussEinzel", "3");
                    m_iPunkteWaermeuebergabe += 3;
                }
                else if (IsChecked(dictInput, "FussbodenZeit"))
                {
                    dictOutput.Add("Heizungscheck.FussZeit", "0");
                    m_iPunkteWaermeuebergabe += 0;
                }
            }
        }
    }
}
