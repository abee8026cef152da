/*
 * Converts between typed length text and a length in feet, in both directions, for a set of
 * display units. TryParse picks parsers by the active unit and tries them in a fixed order: bare
 * numbers or feet-and-inch forms first, then a number followed by a unit word for the Revit UI
 * language. Each parser returns a bool and a value in feet. Format takes a value in feet, converts
 * it through the ConvertMet delegate or fixed factors, rounds it with CustomRound, adds a unit
 * symbol for the UI language and sets the decimal separator from the document Units. ConvertMet
 * must be set before any metric or plain-inch call, and every failure comes back as false or an
 * empty string.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System;
using Autodesk.Revit.DB;
using CurrentLengthUnit = ValidatorForBigValues.Enums.CurrentLengthUnit;
using System.Globalization;
using clLengthUnit = ValidatorForBigValues.Modules.clLengthUnit;
using UIFrameworkServices;
using CurrentUnitSymbol = ValidatorForBigValues.Enums.CurrentUnitSymbol;

namespace ValidatorForBigValues
{
    /// <summary>
    /// Holds no state except the ConvertMet delegate, so one instance can serve repeated TryParse
    /// and Format calls. The UI language is read again through the ribbon service on every call.
    /// </summary>
    public class Validator
    {
        /// <summary>
        /// Converts a value from the first unit to the second and is supplied by the caller. Every
        /// conversion to or from meters, centimeters, decimeters and millimeters calls it, as do
        /// the Inches format and the inch-word parse. While it is null those paths throw inside the
        /// callers' catch blocks and yield false or an empty string. The feet, feet-inch,
        /// fractional-inch and US-foot paths use fixed arithmetic and do not need it.
        /// </summary>
        public Func<double, clLengthUnit, clLengthUnit, double> ConvertMet;

        #region TryParse
        /// <summary>
        /// Convert string with middle special symbol to Double
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="units"></param>
        /// <param name="src">original string</param>
        /// <param name="curUnit">current length unit</param>
        /// <param name="targ">converted Double</param>
        /// <returns></returns>
        public bool TryParse(Document doc, Units units, string src, CurrentLengthUnit curUnit, out double targ)
        {
            // targ receives a length in feet. A unit that none of the three branches below covers
            // leaves bNoUnit false, so the method returns false for it. Any exception from the
            // helpers, such as a null src or an unset ConvertMet, is caught below and also
            // reported as false.
            targ = 0;
            bool parsingSuccsesfull = false;
            // Only ParseOtherWithUnits uses the language, because the unit words it accepts differ
            // per language.
            CurLanguage lang = this.GetCurrentRevitLanguage();
            try
            {
                //Change ',' to '.'
                string textWithoutComma = src.Replace(',', '.');
                //Trimming and lowering string
                textWithoutComma = textWithoutComma.Trim().ToLower();
                // Commas were turned into dots because most of the parsers read numbers with
                // InvariantCulture, which expects a dot, so '1,5' and '1.5' both read as 1.5.
                // Lowercasing lets 'M' or 'FT' match the lowercase unit tokens in
                // ParseOtherWithUnits.
                bool bNoUnit = false;

                //проверивать и фут, и дюйм
                if (curUnit == CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch ||
                    curUnit == CurrentLengthUnit.Feet)
                {
                    // Foot-based units try the bare feet-and-inches grammar first, so a plain '5'
                    // is 5 feet and '5 6' is 5.5 feet. Only text it rejects, such as '1.5 m',
                    // falls through to the parser for numbers with unit words.
                    bNoUnit = ParseFeetAndFractionalInches(textWithoutComma, out targ);
                    if (!bNoUnit)
                    {
                        bNoUnit = ParseOtherWithUnits(doc, textWithoutComma, lang, out targ);
                    }
                }
                //Только дюйм
                else if (curUnit == CurrentLengthUnit.FractionalInches_Inch ||
                        curUnit == CurrentLengthUnit.Inches)
                {
                    // Inch-based units use the inch grammar instead. There a bare '6' means 6
                    // inches (0.5 ft) and only a trailing apostrophe makes it feet. Text with a
                    // unit word is again the fallback.
                    bNoUnit = ParseFractionalInches(textWithoutComma, out targ);
                    if (!bNoUnit)
                    {
                        bNoUnit = ParseOtherWithUnits(doc, textWithoutComma, lang, out targ);
                    }
                }
                //Без футов и дюймов
                else if (curUnit == CurrentLengthUnit.Millimeters ||
                         curUnit == CurrentLengthUnit.Meters ||
                         curUnit == CurrentLengthUnit.Centimeters ||
                         curUnit == CurrentLengthUnit.Decimeters ||
                         curUnit == CurrentLengthUnit.MetersAndCentimeters ||
                         curUnit == CurrentLengthUnit.USStandartFeet_US_Foot)
                {
                    // Metric and US-foot units first read a bare number in the active unit. Next
                    // they accept feet-inch text only when it carries a ' or " mark, and last a
                    // number with an explicit unit word. This order keeps '5' meaning five active
                    // units rather than five feet.
                    bNoUnit = ParseNumberWthoutUnits(doc, curUnit, textWithoutComma, out targ);
                    if (!bNoUnit)
                    {
                        bNoUnit = ParseFeetAndFractionalInchesForOthers(textWithoutComma, out targ);
                    }
                    if (!bNoUnit)
                    {
                        bNoUnit = ParseOtherWithUnits(doc, textWithoutComma, lang, out targ);
                    }
                }

                // Each helper sets targ to 0 on entry, so targ holds what the last parser that ran
                // produced.
                parsingSuccsesfull = bNoUnit;
            }
            catch (Exception ex)
            {
                parsingSuccsesfull = false;
            }
            return parsingSuccsesfull;
        }

        #endregion

        #region Format

        /// <summary>
        /// Turns a length in feet into display text for curUnit. The absolute value is converted
        /// and rounded to currentUnitAccuracy, which is a step in the display unit: meters for
        /// meters, inches for fractional inches, feet for the feet-inch form. The sign is reapplied
        /// afterwards, so rounding is the same on both sides of zero. The result is an empty string
        /// for a unit with no branch, or when any exception occurs, including CustomRound
        /// overflowing for values beyond decimal's range.
        /// </summary>
        public string Format(Document doc ,Units units, double src, CurrentLengthUnit curUnit, double currentUnitAccuracy, CurrentUnitSymbol currentUnitSymbol)
        {
            string resultStr = string.Empty;
            // Read once per call and shared by every branch that adds a unit symbol.
            CurLanguage lang = this.GetCurrentRevitLanguage();
            try
            {
                // Math.Sign returns -1, 0 or 1, so a zero src stays zero after the sign is
                // reapplied. A NaN src makes Math.Sign throw, and the catch turns that into an
                // empty string.
                int signVal = Math.Sign(src);
                double workVal = Math.Abs(src); //abs value
                string newTextBoxText = string.Empty;

                //meters
                if (curUnit == CurrentLengthUnit.Meters ||
                   curUnit == CurrentLengthUnit.MetersAndCentimeters)
                {
                    double valInMeters = 0;

                    // src is in feet, so ConvertMet goes from feet to meters. MetersAndCentimeters
                    // shares this path and is shown as a plain meter value.
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Meter);
                    valInMeters = ConvertMet(workVal, workUnit, toUnit);
                    // Rounding happens in meters. With accuracy 0.01, 1.2345 m is 123.45 steps,
                    // which rounds to 123, so the value becomes 1.23.
                    valInMeters = this.CustomRound(valInMeters, currentUnitAccuracy);

                    // The symbol lookup has no branch for MetersAndCentimeters and returns an
                    // empty string, so that unit prints without a suffix.
                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInMeters = valInMeters * signVal;

                    // double.ToString uses the current culture's decimal separator. The
                    // replacement near the end of the method sets it to the document's setting.
                    newTextBoxText = valInMeters.ToString() + sSymb;
                }
                //centimeters
                else if (curUnit == CurrentLengthUnit.Centimeters)
                {
                    double valInCentimeters = 0;

                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Centimeter);
                    valInCentimeters = ConvertMet(workVal, workUnit, toUnit);
                    // Same sequence as meters (convert, round, reapply sign, add suffix), with the
                    // accuracy step given in centimeters.
                    valInCentimeters = this.CustomRound(valInCentimeters, currentUnitAccuracy);

                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInCentimeters = valInCentimeters * signVal;

                    newTextBoxText = valInCentimeters.ToString() + sSymb;
                }
                //decimeters
                else if (curUnit == CurrentLengthUnit.Decimeters)
                {
                    double valInDecimeters = 0;
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Decimeter);
                    valInDecimeters = ConvertMet(workVal, workUnit, toUnit);
                    valInDecimeters = this.CustomRound(valInDecimeters, currentUnitAccuracy);

                    // The decimeter symbol is the same in every language.
                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInDecimeters = valInDecimeters * signVal;

                    newTextBoxText = valInDecimeters.ToString() + sSymb;
                }
                //milimeters
                else if (curUnit == CurrentLengthUnit.Millimeters)
                {
                    double valInMilimeters = 0;
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Milimeter);
                    valInMilimeters = ConvertMet(workVal, workUnit, toUnit);
                    // With accuracy 1 the millimeters come out whole: 12.7 mm is 12.7 steps and
                    // rounds to 13.
                    valInMilimeters = this.CustomRound(valInMilimeters, currentUnitAccuracy);

                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInMilimeters = valInMilimeters * signVal;

                    newTextBoxText = valInMilimeters.ToString() + sSymb;
                }
                //only feet
                else if (curUnit == CurrentLengthUnit.Feet)
                {
                    // The value is already in feet, so only rounding is needed. With accuracy
                    // 0.01, 3.14159 is 314.159 steps, which rounds to 314, giving 3.14.
                    double valInFeet = workVal;
                    valInFeet = this.CustomRound(valInFeet, currentUnitAccuracy);

                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInFeet = valInFeet * signVal;

                    newTextBoxText = valInFeet.ToString() + sSymb;
                }
                //Inches
                else if (curUnit == CurrentLengthUnit.Inches)
                {
                    double valInInch = 0;
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Inch);
                    // Plain decimal inches go through ConvertMet. The fractional-inch branch below
                    // multiplies by 12 itself instead.
                    valInInch = ConvertMet(workVal, workUnit, toUnit);
                    valInInch = this.CustomRound(valInInch, currentUnitAccuracy);

                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInInch = valInInch * signVal;

                    newTextBoxText = valInInch.ToString() + sSymb;
                }
                //only inch
                else if (curUnit == CurrentLengthUnit.FractionalInches_Inch)
                {
                    // Multiplying feet by 12 gives inches, and the accuracy here is an inch step
                    // such as 0.125. For example, 1.0625 ft is 12.75 in, already a multiple of
                    // 0.125, so the whole part is 12 and the remainder 0.75.
                    double inch = workVal * 12;
                    double valInInchFinal = CustomRound(inch, currentUnitAccuracy);

                    double valFirstPart = Math.Truncate(valInInchFinal);

                    double valSecondPart = valInInchFinal - valFirstPart;

                    // The minus sign is added as text, and only when the rounded inches are not
                    // zero. So -0.001 ft (0.012 in, rounding to 0 at a 0.125 step) prints as 0"
                    // and not -0".
                    string signText = (signVal < 0 && valInInchFinal != 0) ? "-" : string.Empty;
                    // A fraction is shown only when the step is finer than one inch. With a step
                    // of 1 or more the rounded value has no remainder, so only whole inches print.
                    if (currentUnitAccuracy < 1)
                    {
                        // RealToFraction finds the simplest fraction within a relative error of
                        // 0.001 percent. A remainder of 0.75 gives (3, 4), so the text becomes 12
                        // 3/4".
                        var fract = RealToFraction(valSecondPart, 0.00001);

                        // A zero remainder comes back as (0, 1), and this check keeps a 0/1
                        // fraction out of the text.
                        if (fract.Item1 == 0 || fract.Item2 == 0)
                        {
                            newTextBoxText = $"{signText}{valFirstPart}\"";
                        }

                        else
                        {
                            newTextBoxText = $"{signText}{valFirstPart} {fract.Item1}/{fract.Item2}\"";
                        }
                    }
                    else
                    {
                        newTextBoxText = $"{signText}{valFirstPart}\"";
                    }
                }
                //only feet and inch
                else if (curUnit == CurrentLengthUnit.PoundsAndFractionalInches_Foot_Inch)
                {
                    // Feet-inch formatting rounds twice: first the total feet to
                    // currentUnitAccuracy, a step in feet, then the leftover inches to the same
                    // step expressed in inches. With accuracy 0.25, 5.7 ft rounds to 5.75, giving
                    // 5 ft and 0.75 ft. Then 0.75 × 12 is 9 in, already a multiple of the 3 in
                    // step, so the text is 5' - 9".
                    double valFinal = CustomRound(workVal, currentUnitAccuracy);

                    double valFirstPart = Math.Truncate(valFinal);

                    double valSecondPart = valFinal - valFirstPart;

                    if (currentUnitAccuracy < 1)
                    {
                        // The feet step converted to inches; 0.25 ft becomes a 3 in step and 1/96
                        // ft becomes 1/8 in.
                        double _toFutRoundInch = currentUnitAccuracy * 12;
                        double valInchInFut = valSecondPart * 12;
                        double roundedInchPoveterniayaSerda = CustomRound(valInchInFut, _toFutRoundInch);

                        // If inch rounding reaches 12, it is carried into the feet. At exactly 12
                        // in, round is 1, so one foot is added and the inches become 0.
                        if (roundedInchPoveterniayaSerda >= 12)
                        {
                            double round = roundedInchPoveterniayaSerda / 12;
                            valFirstPart = valFirstPart + round;
                            double fourthVal = 12 * round;
                            roundedInchPoveterniayaSerda = roundedInchPoveterniayaSerda - fourthVal;
                        }

                        // The rounded inches are split into whole and fractional parts the same
                        // way as in the fractional-inch branch.
                        double real_valInchIntFinal = Math.Truncate(roundedInchPoveterniayaSerda);

                        double real_valInchFractFinal = roundedInchPoveterniayaSerda - real_valInchIntFinal;

                        // As in the inch branch, the minus sign is text and is left out when both
                        // the feet and the inches round to zero.
                        string signText = (signVal < 0 && (valFirstPart != 0 || roundedInchPoveterniayaSerda != 0)) ? "-" : string.Empty;

                        // A fraction of an inch is printed only when the inch step is below one
                        // inch; for example, accuracy 1/96 ft gives a 1/8 in step.
                        if (_toFutRoundInch < 1)
                        {
                            var fract = RealToFraction(real_valInchFractFinal, 0.00001);

                            if (fract.Item1 == 0 || fract.Item2 == 0)
                            {
                                newTextBoxText = $"{signText}{valFirstPart}' - {real_valInchIntFinal}\"";
                            }
                            else
                            {
                                newTextBoxText = $"{signText}{valFirstPart}' - {real_valInchIntFinal} {fract.Item1}/{fract.Item2}\"";
                            }
                        }
                        else
                        {
                            newTextBoxText = $"{signText}{valFirstPart}' - {real_valInchIntFinal}\"";
                        }
                    }
                    else
                    {
                        // With an accuracy of a foot or more, only whole feet print, and the sign
                        // is multiplied in as a number. For example, 5.7 ft with accuracy 1 rounds
                        // to 6 and prints 6'.
                        valFirstPart = valFirstPart * signVal;
                        newTextBoxText = $"{valFirstPart}'";
                    }
                }
                //USStandartFeet
                else if (curUnit == CurrentLengthUnit.USStandartFeet_US_Foot)
                {
                    double valInUSFeet = 0;

                    // US-foot display multiplies by 0.999998, and both parsers multiply by
                    // 1.000002. These factors are near reciprocals (their product is 1 - 4e-12),
                    // so parsing and then formatting returns the typed number before rounding. For
                    // example, 100 ft displays as 99.9998 before rounding.
                    valInUSFeet = workVal * 0.999998;
                    valInUSFeet = this.CustomRound(valInUSFeet, currentUnitAccuracy);

                    string sSymb = this.GetCurrentUnitSymbolStringForLanguage(lang, curUnit, currentUnitSymbol);
                    valInUSFeet = valInUSFeet * signVal;

                    newTextBoxText = valInUSFeet.ToString() + sSymb;
                }

                // A unit with no branch above leaves newTextBoxText empty, and an empty string is
                // returned.
                string formatedValue = string.Empty;

                // The text may contain either separator depending on the current culture. It is
                // forced to the document's DecimalSymbol here, so 1.5 m becomes 1,5 m when the
                // document uses a comma.
                if (units.DecimalSymbol == DecimalSymbol.Dot)
                {
                    formatedValue = newTextBoxText.Replace(',', '.');
                }
                else
                {
                    formatedValue = newTextBoxText.Replace('.', ',');
                }

                resultStr = formatedValue;
            }
            catch (Exception ex)
            {
                // Any exception above, such as an unset ConvertMet or a value too large for
                // decimal rounding, gives an empty string instead of partial text.
                resultStr = string.Empty;
            }
            return resultStr;
        }

        /// <summary>
        /// Rounds number to the nearest multiple of roundingInterval using banker's rounding. For
        /// example, 0.375 with interval 0.25 is 1.5 steps, which rounds to 2 and gives 0.5; 0.625
        /// is 2.5 steps, which also rounds to 2 and gives 0.5. The work is done in decimal so steps
        /// like 0.01 gain no binary error. A number outside decimal's range, NaN or infinity throws
        /// OverflowException, and a zero interval throws DivideByZeroException. Both become
        /// failures in the callers' catch blocks.
        /// </summary>
        private double CustomRound(double number, double roundingInterval)
        {
            double res = (double)((decimal)roundingInterval * Math.Round((decimal)number / (decimal)roundingInterval, 0, MidpointRounding.ToEven));

            return res;
        }

        /// <summary>
        /// Gets units symbol for the current unit and language
        /// </summary>
        /// <returns></returns>
        private string GetCurrentUnitSymbolStringForLanguage(CurLanguage lang, CurrentLengthUnit curUnit, CurrentUnitSymbol currentUnitSymbol)
        {
            // Word symbols start with a space so they stand apart from the number, while the marks
            // ' and " attach directly. Units with no branch here, such as MetersAndCentimeters and
            // the fractional forms, return an empty string. Format writes its own marks for the
            // fractional forms.
            string sFinalUnit = string.Empty;
            //m
            if (curUnit == CurrentLengthUnit.Meters)
            {
                if (lang == CurLanguage.Russian)
                {
                    sFinalUnit = " м";
                }
                else
                {
                    sFinalUnit = " m";
                }
            }
            //CM
            else if (curUnit == CurrentLengthUnit.Centimeters)
            {
                if (lang == CurLanguage.Russian)
                {
                    sFinalUnit = " см";
                }
                else
                {
                    sFinalUnit = " cm";
                }
            }
            //DM
            else if (curUnit == CurrentLengthUnit.Decimeters)
            {
                sFinalUnit = " dm";
            }
            //MM
            else if (curUnit == CurrentLengthUnit.Millimeters)
            {
                if (lang == CurLanguage.Russian)
                {
                    sFinalUnit = " мм";
                }
                else
                {
                    sFinalUnit = " mm";
                }
            }
            //FEET
            else if (curUnit == CurrentLengthUnit.Feet)
            {
                // FeetFOOT and the last fallback branch produce identical text for each language.
                if (currentUnitSymbol == CurrentUnitSymbol.FeetFOOT)
                {
                    if (lang == CurLanguage.French)
                    {
                        sFinalUnit = " pied";
                    }
                    else if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " фут";
                    }
                    else
                    {
                        sFinalUnit = "'";
                    }
                }
                else if (currentUnitSymbol == CurrentUnitSymbol.Feetft)
                {
                    if (lang == CurLanguage.French)
                    {
                        sFinalUnit = " pi";
                    }
                    else
                    {
                        sFinalUnit = " ft";
                    }
                }
                else if (currentUnitSymbol == CurrentUnitSymbol.FeetLF)
                {
                    if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " Погонный фут";
                    }
                    else
                    {
                        sFinalUnit = " LF";
                    }
                }
                else
                {
                    if (lang == CurLanguage.French)
                    {
                        sFinalUnit = " pied";
                    }
                    else if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " фут";
                    }
                    else
                    {
                        sFinalUnit = "'";
                    }
                }
            }
            //INCH
            else if (curUnit == CurrentLengthUnit.Inches)
            {
                // Inchpo and the fallback branch match each other, while Inchin has its own word
                // for several languages.
                if (currentUnitSymbol == CurrentUnitSymbol.Inchpo)
                {
                    if (lang == CurLanguage.French)
                    {
                        sFinalUnit = " po";
                    }
                    else if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " дюйм";
                    }
                    else
                    {
                        sFinalUnit = "\"";
                    }
                }
                else if (currentUnitSymbol == CurrentUnitSymbol.Inchin)
                {
                    if (lang == CurLanguage.Korean)
                    {
                        sFinalUnit = " 위치";
                    }
                    else if (lang == CurLanguage.TraditChinese)
                    {
                        sFinalUnit = " 英寸";
                    }
                    else if (lang == CurLanguage.BrazilianPortug)
                    {
                        sFinalUnit = " no";
                    }
                    else if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " дюйм";
                    }
                    else
                    {
                        sFinalUnit = " in";
                    }
                }
                else
                {
                    if (lang == CurLanguage.French)
                    {
                        sFinalUnit = " po";
                    }
                    else if (lang == CurLanguage.Russian)
                    {
                        sFinalUnit = " дюйм";
                    }
                    else
                    {
                        sFinalUnit = "\"";
                    }
                }
            }
            //USFEET
            else if (curUnit == CurrentLengthUnit.USStandartFeet_US_Foot)
            {
                // The US-foot symbol depends only on the language, not on currentUnitSymbol.
                if (lang == CurLanguage.French)
                {
                    sFinalUnit = " Usft";
                }
                else if (lang == CurLanguage.Korean)
                {
                    sFinalUnit = " 미국 피트";
                }
                else if (lang == CurLanguage.Spanish)
                {
                    sFinalUnit = " Pies EE. UU.";
                }
                else if (lang == CurLanguage.Russian)
                {
                    sFinalUnit = " фт США";
                }
                else
                {
                    sFinalUnit = " USft";
                }
            }

            return sFinalUnit;
        }
        #endregion

        #region Other methods for TryParse

        /// <summary>
        /// Reads feet-and-inch text typed while a metric or US-foot unit is active; bare numbers
        /// are already handled by ParseNumberWthoutUnits. Every alternative needs a foot mark ' or
        /// an inch mark ". For example, 5'6 and 5 6" both give 5 + 6/12 = 5.5 ft, and 5' 6 1/2"
        /// gives 5 + (6 + 1/2)/12 ≈ 5.5417 ft. Returns false when nothing matches or a needed
        /// number does not parse.
        /// </summary>
        private bool ParseFeetAndFractionalInchesForOthers(string textWithoutComma, out double targ)
        {
            targ = 0;
            bool parsingSuccsesfull = false;
            try
            {
                // The (?!0+) lookaheads reject numbers that start with 0, so 05'6 does not match.
                // The Sign group accepts + or - followed by spaces, so - 5'6 is read as negative.
                string pattern =
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?)' *-? *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) +(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\")$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) *-? *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\")$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+)|0 )\\d+?)' *-? *(?<TriplValMiddle>(?!0+)\\d*?) *(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValMiddle>((?!0+)|0 )\\d*?) *(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\")$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+)|0 )\\d+?) *-? *(?<TriplValMiddle>(?!0+)\\d*?) *(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\")$";

                string temp_Sign = string.Empty;
                string temp_DoubleValFoot = string.Empty;
                string temp_DoubleValInch = string.Empty;
                string temp_TriplValFoot = string.Empty;
                string temp_TriplValMiddle = string.Empty;
                string temp_TriplValFractalFirst = string.Empty;
                string temp_TriplValFractalSecond = string.Empty;

                // With ^ and $ and no Multiline option, a match can only start at position 0, so
                // the loop reads at most one match. Group names repeat across alternatives, and
                // each name holds the value from whichever alternative matched; groups from
                // alternatives that did not match read as empty.
                var matches = Regex.Matches(textWithoutComma, pattern);

                //Если значения не подходят - конец
                if (matches != null && matches.Count > 0)
                {
                    double valueInFeets = 0;
                    bool isDoublParseDone;

                    foreach (Match match in matches)
                    {
                        temp_Sign = match.Groups["Sign"].Value.Trim();
                        temp_DoubleValFoot = match.Groups["DoubleValFoot"].Value.Trim();
                        temp_DoubleValInch = match.Groups["DoubleValInch"].Value.Trim();
                        temp_TriplValFoot = match.Groups["TriplValFoot"].Value.Trim();
                        temp_TriplValMiddle = match.Groups["TriplValMiddle"].Value.Trim();
                        temp_TriplValFractalFirst = match.Groups["TriplValFractalFirst"].Value.Trim();
                        temp_TriplValFractalSecond = match.Groups["TriplValFractalSecond"].Value.Trim();
                    }
                    // If a match fills neither the two-part groups nor the fraction groups,
                    // isDoublParseDone stays false and the method returns false.
                    isDoublParseDone = false;
                    //2 значения подряд с линиями разделения: '
                    if (temp_DoubleValFoot != string.Empty
                        && temp_DoubleValInch != string.Empty)
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        isDoublParseDone = double.TryParse(temp_DoubleValFoot,
                                                           NumberStyles.Float,
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFirstTest);
                        bool second = double.TryParse(temp_DoubleValInch,
                                                      NumberStyles.Float,
                                                      CultureInfo.InvariantCulture,
                                                      out valueInFootSecondTest);
                        isDoublParseDone = isDoublParseDone && second;

                        // Trace for 5'6: 5 + 6/12 = 5.5 ft. The sign is applied after the sum, so
                        // -5'6 is -5.5 and not -4.5.
                        double valueInFootSecondTestFixed = valueInFootSecondTest / 12;
                        valueInFeets = valueInFootFirstTest + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    //3 значения подряд: '
                    else if ((temp_TriplValFoot != string.Empty
                              || temp_TriplValMiddle != string.Empty)
                          && (temp_TriplValFractalFirst != string.Empty
                              && temp_TriplValFractalSecond != string.Empty))
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        double valueInFootThirdTest = 0;
                        double valueInFootFourthTest = 0;
                        isDoublParseDone = double.TryParse(temp_TriplValFoot, out valueInFootFirstTest);
                        bool second = double.TryParse(temp_TriplValMiddle, out valueInFootSecondTest);
                        bool third = double.TryParse(temp_TriplValFractalFirst, out valueInFootThirdTest);
                        bool fourth = double.TryParse(temp_TriplValFractalSecond, out valueInFootFourthTest);
                        isDoublParseDone = isDoublParseDone
                                           && second
                                           && third
                                           && fourth;

                        // The inches are the middle number plus the fraction, converted to feet.
                        // For 5' 6 1/2" that is (1/2 + 6)/12 ≈ 0.5417, added to 5. All four parses
                        // must succeed for the result to count.
                        double valueInFootSecondTestFixed = (valueInFootThirdTest / valueInFootFourthTest 
                                                            + valueInFootSecondTest) / 12;
                        valueInFeets = valueInFootFirstTest 
                                       + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    targ = valueInFeets;
                    parsingSuccsesfull = isDoublParseDone;
                }                
            }
            catch (Exception ex)
            {
            }
            return parsingSuccsesfull;
        }

        /// <summary>
        /// Reads a bare number in the active metric or US-foot unit and converts it to feet; in
        /// Millimeters, for example, 304.8 goes through ConvertMet from millimeters to feet.
        /// NumberStyles.Float accepts a leading sign, surrounding spaces and an exponent such as
        /// 1e3, but no unit letters, so 5 m fails here and is left to ParseOtherWithUnits. There is
        /// no catch here, so exceptions reach the catch in TryParse.
        /// </summary>
        private bool ParseNumberWthoutUnits(Document doc, CurrentLengthUnit curUnit, string textWithoutComma, out double targ)
        {
            targ = 0;
            bool parsingSuccsesfull = false;
            bool isDoublParseDone = false;
            double valueInFeets = 0;

            double testValue = 0;

            // Commas are already dots at this point, so 2,5 parses as 2.5, while text with two
            // dots, such as 1.000.5 from 1,000.5, fails.
            isDoublParseDone = double.TryParse(textWithoutComma,
                                               NumberStyles.Float,
                                               CultureInfo.InvariantCulture,
                                               out testValue);

            if (isDoublParseDone)
            {
                //meters
                if (curUnit == CurrentLengthUnit.Meters ||
                    curUnit == CurrentLengthUnit.MetersAndCentimeters)
                {
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Meter);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    valueInFeets = ConvertMet(testValue, workUnit, toUnit);
                }
                //centimeters
                else if (curUnit == CurrentLengthUnit.Centimeters)
                {
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Centimeter);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    valueInFeets = ConvertMet(testValue, workUnit, toUnit);
                }
                //milimeters
                else if (curUnit == CurrentLengthUnit.Millimeters)
                {
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Milimeter);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    valueInFeets = ConvertMet(testValue, workUnit, toUnit);
                }
                //decimeters
                else if (curUnit == CurrentLengthUnit.Decimeters)
                {
                    clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Decimeter);
                    clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                    valueInFeets = ConvertMet(testValue, workUnit, toUnit);
                }
                //Feets US
                else if (curUnit == CurrentLengthUnit.USStandartFeet_US_Foot)
                {
                    // US feet are converted to feet by multiplying by 1.000002, the counterpart of
                    // the 0.999998 factor in Format.
                    valueInFeets = testValue * 1.000002;
                }

                // Every unit that TryParse sends here has a branch above, so on success targ
                // always holds a converted value.
                parsingSuccsesfull = isDoublParseDone;
                targ = valueInFeets;
            }  
            return parsingSuccsesfull;
        }

        /// <summary>
        /// Reads a number followed by an explicit unit word in any unit, whatever the active unit
        /// is, and returns the length in feet. The unit words depend on the Revit UI language, so 2
        /// m works in English and 2 м in Russian. The input is already lowercase, so the tokens are
        /// lowercase too. Feet, ft and lf all count as plain feet, and in Russian the inch has a
        /// word but no mark.
        /// </summary>
        private bool ParseOtherWithUnits(Document doc, string textWithoutComma, CurLanguage lang, out double targ)
        {
            targ = 0;
            bool parsingSuccsesfull = false;
            try
            {
                //М - m
                //СМ - cm
                //ММ - mm
                //дм - dm
                //фут - ft
                //Погонный фут - lf
                //дюйм - in
                //US фут - usft       

                string temp_Meters = string.Empty;
                string temp_Centimeters = string.Empty;
                string temp_Millimeters = string.Empty;
                string temp_Decimeters = string.Empty;
                string temp_Foots = string.Empty;
                string temp_Inches = string.Empty;

                string tempUnit = string.Empty;
                string m_Meters = string.Empty;
                string m_Centimeters = string.Empty;
                string m_Millimeters = string.Empty;
                string m_Decimeters = string.Empty;
                string m_Foots = string.Empty;
                string m_Ft = string.Empty;
                string m_LF = string.Empty;
                string m_Inches = string.Empty;
                string m_InchSymbol = string.Empty;
                string m_UsFoots = string.Empty;

                // Each language's tokens are the lowercase forms of the suffixes Format writes for
                // that language, so formatted text can be parsed back. There is no default case,
                // but every value that GetCurrentRevitLanguage can return is listed.
                switch (lang)
                {
                    case CurLanguage.EnglishUSA:
                    case CurLanguage.EnglishBrit:
                    case CurLanguage.German:
                    case CurLanguage.Italian:
                    case CurLanguage.Japanese:
                    case CurLanguage.Polish:
                    case CurLanguage.SimplChinese:
                    case CurLanguage.Czech:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "'";
                            m_Ft = "ft";
                            m_LF = "lf";
                            m_Inches = "in";
                            m_InchSymbol = "\"";
                            m_UsFoots = "usft";
                            break;
                        }
                    // French feet are pied or pi and the French inch mark is po, matching the
                    // suffixes Format writes for French.
                    case CurLanguage.French:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "pied";
                            m_Ft = "pi";
                            m_LF = "lf";
                            m_Inches = "in";
                            m_InchSymbol = "po";
                            m_UsFoots = "usft";
                            break;
                        }
                    case CurLanguage.Korean:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "'";
                            m_Ft = "ft";
                            m_LF = "lf";
                            m_Inches = "위치";
                            m_InchSymbol = "\"";
                            m_UsFoots = "미국 피트";
                            break;
                        }
                    case CurLanguage.Spanish:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "'";
                            m_Ft = "ft";
                            m_LF = "lf";
                            m_Inches = "in";
                            m_InchSymbol = "\"";
                            m_UsFoots = "pies ee. uu.";
                            break;
                        }
                    case CurLanguage.TraditChinese:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "'";
                            m_Ft = "ft";
                            m_LF = "lf";
                            m_Inches = "英寸";
                            m_InchSymbol = "\"";
                            m_UsFoots = "usft";
                            break;
                        }
                    case CurLanguage.Russian:
                        {
                            m_Meters = "м";
                            m_Centimeters = "см";
                            m_Millimeters = "мм";
                            m_Decimeters = "dm";
                            m_Foots = "погонный фут";
                            m_Ft = "ft";
                            m_LF = "фут";
                            m_Inches = "дюйм";
                            m_InchSymbol = string.Empty;
                            m_UsFoots = "фт сша";
                            break;
                        }
                    case CurLanguage.BrazilianPortug:
                        {
                            m_Meters = "m";
                            m_Centimeters = "cm";
                            m_Millimeters = "mm";
                            m_Decimeters = "dm";
                            m_Foots = "'";
                            m_Ft = "ft";
                            m_LF = "lf";
                            m_Inches = "no";
                            m_InchSymbol = "\"";
                            m_UsFoots = "usft";
                            break;
                        }
                }

                // Each alternative is an optional sign, a number, optional spaces and one unit
                // token, with a separate value group for each unit. The tokens are inserted as
                // regex text, so the feet alternative becomes an alternation such as '|ft|lf. The
                // Where call drops the empty Russian inch mark, because an empty branch in the
                // Unit alternation would let a bare number match as inches.
                string pattern =
                    "^((?<Sign>\\+ *|- *)?(?<MeterVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + m_Meters + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<CentimeterVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + m_Centimeters + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<MillimeterVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + m_Millimeters + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DecimeterVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + m_Decimeters + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<FeetVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" +  string.Join("|", new string[] { m_Foots , m_Ft, m_LF}) + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<InchVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + string.Join("|", new string[] { m_Inches , m_InchSymbol }.Where(x => x != string.Empty)) + "){1})$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<UsFeetVal>(?!0+)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1} *(?<Unit>" + m_UsFoots + "){1})$";

                string temp_Sign = string.Empty;
                string temp_UsFeetVal = string.Empty;

                // A unit with no number, such as a lone m, still matches but leaves its value
                // group empty, so none of the branches below runs and the result is false.
                var matches = Regex.Matches(textWithoutComma, pattern);

                //Если значения не подходят - конец
                if (matches != null && matches.Count > 0)
                {                    
                    double valueInFeets = 0;

                    foreach (Match match in matches)
                    {
                        temp_Sign = match.Groups["Sign"].Value.Trim();
                        temp_Meters = match.Groups["MeterVal"].Value.Trim();
                        temp_Centimeters = match.Groups["CentimeterVal"].Value.Trim();
                        temp_Millimeters = match.Groups["MillimeterVal"].Value.Trim();
                        temp_Decimeters = match.Groups["DecimeterVal"].Value.Trim();
                        temp_Foots = match.Groups["FeetVal"].Value.Trim();
                        temp_Inches = match.Groups["InchVal"].Value.Trim();
                        temp_UsFeetVal = match.Groups["UsFeetVal"].Value.Trim();
                        tempUnit = match.Groups["Unit"].Value.Trim();
                    }
                    bool isDoublParseDone = false;
                    // The unit is chosen by which value group is non-empty, not by tempUnit; only
                    // the alternative that matched fills its group. For example, 2.5 cm fills
                    // CentimeterVal with 2.5, which ConvertMet converts from centimeters to feet.
                    if (temp_Meters != string.Empty)
                    {
                        double valueInMeter_Test = 0;
                        bool isMeterParseDone = double.TryParse(temp_Meters, 
                                                                NumberStyles.Float, 
                                                                CultureInfo.InvariantCulture,
                                                                out valueInMeter_Test);
                        isDoublParseDone = isMeterParseDone;

                        clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Meter);
                        clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);

                        valueInFeets = ConvertMet(valueInMeter_Test, workUnit, toUnit);
                        // The value group never contains the sign, so ConvertMet always receives
                        // the unsigned number and the sign is applied afterwards.
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_Centimeters != string.Empty)
                    {
                        double valueInCantimeter_Test = 0;
                        bool isCantimeterParseDone = double.TryParse(temp_Centimeters, 
                                                                     NumberStyles.Float, 
                                                                     CultureInfo.InvariantCulture,
                                                                     out valueInCantimeter_Test);
                        isDoublParseDone = isCantimeterParseDone;

                        clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Centimeter);
                        clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);

                        valueInFeets = ConvertMet(valueInCantimeter_Test, workUnit, toUnit);
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_Millimeters != string.Empty)
                    {
                        double valueInMilimeter_Test = 0;
                        bool isMilimeterParseDone = double.TryParse(temp_Millimeters, 
                                                                    NumberStyles.Float, 
                                                                    CultureInfo.InvariantCulture,
                                                                    out valueInMilimeter_Test);
                        isDoublParseDone = isMilimeterParseDone;

                        clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Milimeter);
                        clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);

                        valueInFeets = ConvertMet(valueInMilimeter_Test, workUnit, toUnit);
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_Decimeters != string.Empty)
                    {
                        double valueInDecimeter_Test = 0;
                        bool isDecimeterParseDone = double.TryParse(temp_Decimeters, 
                                                                    NumberStyles.Float, 
                                                                    CultureInfo.InvariantCulture,
                                                                    out valueInDecimeter_Test);
                        isDoublParseDone = isDecimeterParseDone;

                        clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Decimeter);
                        clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                        
                        valueInFeets = ConvertMet(valueInDecimeter_Test, workUnit, toUnit);
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_Inches != string.Empty)
                    {
                        double valueInInch_Test = 0;
                        bool isInchParseDone = double.TryParse(temp_Inches, 
                                                               NumberStyles.Float, 
                                                               CultureInfo.InvariantCulture,
                                                               out valueInInch_Test);
                        isDoublParseDone = isInchParseDone;

                        clLengthUnit workUnit = new clLengthUnit(clLengthUnit.UnitsName.Inch);
                        clLengthUnit toUnit = new clLengthUnit(clLengthUnit.UnitsName.Foot);
                        
                        valueInFeets = ConvertMet(valueInInch_Test, workUnit, toUnit);
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_UsFeetVal != string.Empty)
                    {
                        double valueInUsFeet_Test = 0;
                        bool isusFeetParseDone = double.TryParse(temp_UsFeetVal, 
                                                                 NumberStyles.Float, 
                                                                 CultureInfo.InvariantCulture,
                                                                 out valueInUsFeet_Test);
                        isDoublParseDone = isusFeetParseDone;

                        // US feet use the same fixed factor as ParseNumberWthoutUnits.
                        valueInFeets = valueInUsFeet_Test * 1.000002;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    else if (temp_Foots != string.Empty)
                    {
                        // Feet are checked last and need no conversion, so -3 ft gives -3.
                        double valueInFoot_Test = 0;
                        bool isFeetParseDone = double.TryParse(temp_Foots, 
                                                               NumberStyles.Float, 
                                                               CultureInfo.InvariantCulture,
                                                               out valueInFoot_Test);
                        isDoublParseDone = isFeetParseDone;

                        valueInFeets = valueInFoot_Test;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }

                    
                    // targ receives the value from the matched branch, and the bool reports
                    // whether that branch's number parsed.
                    targ = valueInFeets;
                    parsingSuccsesfull = isDoublParseDone;
                }
            }
            catch (Exception ex)
            {
            }
            return parsingSuccsesfull;
        }        

        //pounds and inches
        private bool ParseFeetAndFractionalInches(string textWithoutComma, out double targ)
        {
            // Grammar for the foot-based units. A single number means feet unless it ends in ",
            // which makes it inches: 5 and 5' give 5, and 18" gives 1.5. Two numbers separated by
            // ', a dash or spaces are feet then inches, so 5-6 is 5.5. A fraction is always
            // inches: 5 1/2 is 5 ft plus half an inch ≈ 5.0417, 5' 6 1/2" ≈ 5.5417, and 1/2 alone
            // is half an inch. A 0 followed by another digit is rejected, so 05 fails, while 0.5
            // is accepted.
            targ = 0;
            bool parsingSuccsesfull = false;
            try
            {
                string pattern =
                    "^((?<Sign>\\+ *|- *)?(?<SingleVal>(?!0+\\d)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1}(?<SingleUnit>'|\")?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+\\d)\\d+?)' *-? *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) *- *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) +(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+)|0 )\\d+?)'? +(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+\\d)|0 )\\d*?)'? *-? *(?<TriplValMiddle>(?!0+\\d)\\d*?) *(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$";

                string temp_Sign = string.Empty;
                string temp_SingleVal = string.Empty;
                string temp_SingleUnit = string.Empty;
                string temp_DoubleValFoot = string.Empty;
                string temp_DoubleValInch = string.Empty;
                string temp_TriplValFoot = string.Empty;
                string temp_TriplValMiddle = string.Empty;
                string temp_TriplValFractalFirst = string.Empty;
                string temp_TriplValFractalSecond = string.Empty;

                // Groups from alternatives that did not match read as empty strings, and a name
                // shared by several alternatives holds the value from whichever one matched. The
                // branches below rely on this to tell the single, two-part and fraction forms
                // apart.
                var matches = Regex.Matches(textWithoutComma, pattern);

                //Если значения не подходят - конец
                if (matches != null && matches.Count > 0)
                {
                    double valueInFeets = 0;
                    bool isDoublParseDone;

                    foreach (Match match in matches)
                    {
                        temp_Sign = match.Groups["Sign"].Value.Trim();
                        temp_SingleVal = match.Groups["SingleVal"].Value.Trim();
                        temp_SingleUnit = match.Groups["SingleUnit"].Value.Trim();
                        temp_DoubleValFoot = match.Groups["DoubleValFoot"].Value.Trim();
                        temp_DoubleValInch = match.Groups["DoubleValInch"].Value.Trim();
                        temp_TriplValFoot = match.Groups["TriplValFoot"].Value.Trim();
                        temp_TriplValMiddle = match.Groups["TriplValMiddle"].Value.Trim();
                        temp_TriplValFractalFirst = match.Groups["TriplValFractalFirst"].Value.Trim();
                        temp_TriplValFractalSecond = match.Groups["TriplValFractalSecond"].Value.Trim();
                    }
                    // Text that the first alternative accepts without digits, such as an empty
                    // string or a lone ', leaves every value group empty. No branch runs, and
                    // false is returned.
                    isDoublParseDone = false;
                    //1 строка содержит значение
                    if (temp_SingleVal != string.Empty)
                    {
                        double valueTest = 0;
                        isDoublParseDone = double.TryParse(temp_SingleVal, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueTest);
                        // Only an inch mark changes the scale; an apostrophe or no mark both mean
                        // feet.
                        if (temp_SingleUnit == "\"")
                        {
                            valueInFeets = valueTest / 12;
                        }
                        else
                        {
                            valueInFeets = valueTest;
                        }

                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    //2 значения подряд 
                    else if (temp_DoubleValFoot != string.Empty
                        && temp_DoubleValInch != string.Empty)
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        isDoublParseDone = double.TryParse(temp_DoubleValFoot, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFirstTest);
                        bool second = double.TryParse(temp_DoubleValInch, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootSecondTest);
                        isDoublParseDone = isDoublParseDone && second;

                        // Inches are divided by 12 and added before the sign is applied, so -5 6
                        // is -5.5 ft.
                        double valueInFootSecondTestFixed = valueInFootSecondTest / 12;
                        valueInFeets = valueInFootFirstTest + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    //2 значения + дробь
                    else if ((temp_TriplValFoot != string.Empty
                              || temp_TriplValMiddle != string.Empty
                              || temp_TriplValFractalFirst != string.Empty)
                          && (temp_TriplValFractalFirst != string.Empty
                              && temp_TriplValFractalSecond != string.Empty))
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        double valueInFootThirdTest = 0;
                        double valueInFootFourthTest = 0;
                        isDoublParseDone = double.TryParse(temp_TriplValFoot, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFirstTest);
                        bool second = double.TryParse(temp_TriplValMiddle, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootSecondTest);
                        bool third = double.TryParse(temp_TriplValFractalFirst, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootThirdTest);
                        bool fourth = double.TryParse(temp_TriplValFractalSecond, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFourthTest);
                        // The foot and middle numbers are optional in this form. The check passes
                        // when either one parsed or both are empty, while the numerator and
                        // denominator must both parse. A failed or empty parse leaves its value at
                        // 0, so 1/2 gives (1/2 + 0)/12 ft. The denominator cannot be 0 because the
                        // fraction numbers may not start with 0.
                        isDoublParseDone = (isDoublParseDone
                                            || second
                                            || (temp_TriplValFoot == string.Empty && temp_TriplValMiddle == string.Empty))
                                           && third
                                           && fourth;

                        // Trace for 5 1/2: the foot number is 5, the middle is empty (0) and the
                        // fraction is 0.5, giving 5 + 0.5/12 ≈ 5.0417 ft. A fraction separated by
                        // a space after a foot number is read as inches.
                        double valueInFootSecondTestFixed = (valueInFootThirdTest / valueInFootFourthTest
                                                            + valueInFootSecondTest) / 12;
                        valueInFeets = valueInFootFirstTest
                                       + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    targ = valueInFeets;
                    parsingSuccsesfull = isDoublParseDone;
                }
            }
            catch (Exception ex)
            {
            }
            return parsingSuccsesfull;
        }

        //inch and fraction inch
        private bool ParseFractionalInches(string textWithoutComma, out double targ)
        {
            // Grammar for the inch-based units. It follows ParseFeetAndFractionalInches, except
            // that a single number means inches unless it ends in an apostrophe: 6 and 6" give 0.5
            // ft, and 6' gives 6 ft. A number followed by a space and a fraction is inches too: 6
            // 1/2 is 6.5 in ≈ 0.5417 ft, and 2' 6 1/2" is 2 ft plus 6.5 in. Two plain numbers such
            // as 5 6 are still read as feet then inches.
            targ = 0;
            bool parsingSuccsesfull = false;
            try
            {
                string pattern =
                    "^((?<Sign>\\+ *|- *)?(?<SingleVal>(?!0+\\d)\\d*?|(?!0{2,})\\d*?\\.\\d*?){1}(?<SingleUnit>'|\")?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?)' *-? *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) *- *(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<DoubleValFoot>(?!0+)\\d+?) +(?<DoubleValInch>(\\d+?|\\d*?\\.\\d*?))\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+)|0 )\\d+?)' +(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValMiddle>((?!0+)|0 )\\d+?) +(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$"
                    + "|" +
                    "^((?<Sign>\\+ *|- *)?(?<TriplValFoot>((?!0+)|0 )\\d*?)'? *-? *(?<TriplValMiddle>(?!0+)\\d*?) *(?<TriplValFractalFirst>(?!0+)\\d+?)/(?<TriplValFractalSecond>(?!0+)\\d+?)\"?)$";

                string temp_Sign = string.Empty;
                string temp_SingleVal = string.Empty;
                string temp_SingleUnit = string.Empty;
                string temp_DoubleValFoot = string.Empty;
                string temp_DoubleValInch = string.Empty;
                string temp_TriplValFoot = string.Empty;
                string temp_TriplValMiddle = string.Empty;
                string temp_TriplValFractalFirst = string.Empty;
                string temp_TriplValFractalSecond = string.Empty;

                var matches = Regex.Matches(textWithoutComma, pattern);
                //Если значения не подходят - конец
                if (matches != null && matches.Count > 0)
                {
                    double valueInFeets = 0;
                    bool isDoublParseDone;

                    foreach (Match match in matches)
                    {
                        temp_Sign = match.Groups["Sign"].Value.Trim();
                        temp_SingleVal = match.Groups["SingleVal"].Value.Trim();
                        temp_SingleUnit = match.Groups["SingleUnit"].Value.Trim();
                        temp_DoubleValFoot = match.Groups["DoubleValFoot"].Value.Trim();
                        temp_DoubleValInch = match.Groups["DoubleValInch"].Value.Trim();
                        temp_TriplValFoot = match.Groups["TriplValFoot"].Value.Trim();
                        temp_TriplValMiddle = match.Groups["TriplValMiddle"].Value.Trim();
                        temp_TriplValFractalFirst = match.Groups["TriplValFractalFirst"].Value.Trim();
                        temp_TriplValFractalSecond = match.Groups["TriplValFractalSecond"].Value.Trim();
                    }
                    isDoublParseDone = false;
                    //1 строка содержит значение
                    if (temp_SingleVal != string.Empty)
                    {
                        double valueTest = 0;
                        isDoublParseDone = double.TryParse(temp_SingleVal, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueTest);
                        // Any single value without an apostrophe, including one ending in ", is
                        // divided by 12 to give feet.
                        if (temp_SingleUnit != "'")
                        {
                            valueInFeets = valueTest / 12;
                        }
                        else
                        {
                            valueInFeets = valueTest;
                        }

                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    //2 значения подряд 
                    else if (temp_DoubleValFoot != string.Empty
                        && temp_DoubleValInch != string.Empty)
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        isDoublParseDone = double.TryParse(temp_DoubleValFoot, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFirstTest);
                        bool second = double.TryParse(temp_DoubleValInch, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootSecondTest);
                        isDoublParseDone = isDoublParseDone && second;

                        double valueInFootSecondTestFixed = valueInFootSecondTest / 12;
                        valueInFeets = valueInFootFirstTest + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    //2 значения + дробь
                    else if ((temp_TriplValFoot != string.Empty
                              || temp_TriplValMiddle != string.Empty
                              || temp_TriplValFractalFirst != string.Empty)
                          && (temp_TriplValFractalFirst != string.Empty
                              && temp_TriplValFractalSecond != string.Empty))
                    {
                        double valueInFootFirstTest = 0;
                        double valueInFootSecondTest = 0;
                        double valueInFootThirdTest = 0;
                        double valueInFootFourthTest = 0;
                        isDoublParseDone = double.TryParse(temp_TriplValFoot, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFirstTest);
                        bool second = double.TryParse(temp_TriplValMiddle, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootSecondTest);
                        bool third = double.TryParse(temp_TriplValFractalFirst, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootThirdTest);
                        bool fourth = double.TryParse(temp_TriplValFractalSecond, 
                                                           NumberStyles.Float, 
                                                           CultureInfo.InvariantCulture,
                                                           out valueInFootFourthTest);
                        // Uses the same optional-part rule as ParseFeetAndFractionalInches. Here
                        // the inch-plus-fraction form 6 1/2 fills the middle group with 6 and
                        // leaves the foot group empty.
                        isDoublParseDone = (isDoublParseDone
                                            || second
                                            || (temp_TriplValFoot == string.Empty && temp_TriplValMiddle == string.Empty))
                                           && third
                                           && fourth;

                        double valueInFootSecondTestFixed = (valueInFootThirdTest / valueInFootFourthTest
                                                            + valueInFootSecondTest) / 12;
                        valueInFeets = valueInFootFirstTest
                                       + valueInFootSecondTestFixed;
                        if (temp_Sign == "-")
                        {
                            valueInFeets = valueInFeets * -1;
                        }
                    }
                    targ = valueInFeets;
                    parsingSuccsesfull = isDoublParseDone;
                }                
            }
            catch (Exception ex)
            {
            }
            return parsingSuccsesfull;
        }

        /// <summary>
        /// Gets current Revit language
        /// </summary>
        /// <returns></returns>
        private CurLanguage GetCurrentRevitLanguage()
        {
            // Maps the UI culture name from the ribbon service to CurLanguage. Any name not
            // listed, including null, falls back to EnglishUSA, so parsing then expects the
            // English unit tokens and Format writes the default symbols.
            string language = RibbonControlService.getRevitLanguageName();
            CurLanguage curLang = CurLanguage.EnglishUSA;
            switch (language)
            {
                case "en-US":
                    {
                        curLang = CurLanguage.EnglishUSA;
                        break;
                    }
                case "en-GB":
                    {
                        curLang = CurLanguage.EnglishBrit;
                        break;
                    }
                case "fr-FR":
                    {
                        curLang = CurLanguage.French;
                        break;
                    }
                case "de-DE":
                    {
                        curLang = CurLanguage.German;
                        break;
                    }
                case "it-IT":
                    {
                        curLang = CurLanguage.Italian;
                        break;
                    }
                case "ja-JP":
                    {
                        curLang = CurLanguage.Japanese;
                        break;
                    }
                case "ko-KR":
                    {
                        curLang = CurLanguage.Korean;
                        break;
                    }
                case "pl-PL":
                    {
                        curLang = CurLanguage.Polish;
                        break;
                    }
                case "es-ES":
                    {
                        curLang = CurLanguage.Spanish;
                        break;
                    }
                case "zh-CN":
                    {
                        curLang = CurLanguage.SimplChinese;
                        break;
                    }
                case "zh-TW":
                    {
                        curLang = CurLanguage.TraditChinese;
                        break;
                    }
                case "pt-BR":
                    {
                        curLang = CurLanguage.BrazilianPortug;
                        break;
                    }
                case "ru-RU":
                    {
                        curLang = CurLanguage.Russian;
                        break;
                    }
                case "cs-CZ":
                    {
                        curLang = CurLanguage.Czech;
                        break;
                    }
            }
            return curLang;
        }

        /// <summary>
        /// Finds the simplest fraction within a relative error of accuracy times value by walking
        /// the Stern-Brocot tree. Each step takes the mediant of the lower and upper bounds and
        /// narrows toward value until the mediant is close enough. The whole part is split off
        /// first and folded back into the numerator, so 2.5 returns (5, 2), and the sign goes on
        /// the numerator. Format passes only the part below 1, so its results are proper fractions.
        /// </summary>
        public (int, int) RealToFraction(double value, double accuracy)
        {
            // Format always passes 0.00001, which lies inside the allowed range.
            if (accuracy <= 0.0 || accuracy >= 1.0)
            {
                throw new ArgumentOutOfRangeException("accuracy", "Must be > 0 and < 1.");
            }

            int sign = Math.Sign(value);

            if (sign == -1)
            {
                value = Math.Abs(value);
            }

            // The tolerance scales with the value, so for 0.75 it is 0.0000075. A zero value gets
            // the bare accuracy and returns (0, 1) at the next check.
            double error = (sign == 0) ? accuracy : value * accuracy;
            int n = (int)Math.Floor(value);
            value -= n;

            // A remainder within the tolerance of 0 or of 1 gives a whole number over 1. With
            // accuracy 0.00001, for example, 3.9999999 returns (4, 1).
            if (value < error)
            {
                return (sign * n, 1);
            }

            if (1 - error < value)
            {
                return (sign * (n + 1), 1);
            }

            int lower_n = 0;
            int lower_d = 1;
            int upper_n = 1;
            int upper_d = 1;

            // Trace for 0.75: the mediant 1/2 is too low and becomes the lower bound; 2/3 is still
            // too low; 3/4 lies within the tolerance and is returned as (3, 4).
            while (true)
            {
                int middle_n = lower_n + upper_n;
                int middle_d = lower_d + upper_d;

                // The comparisons are cross-multiplied so no division is needed; middle_n/middle_d
                // above value + error means the mediant is too big.
                if (middle_d * (value + error) < middle_n)
                {
                    upper_n = middle_n;
                    upper_d = middle_d;
                }
                else if (middle_n < (value - error) * middle_d)
                {
                    lower_n = middle_n;
                    lower_d = middle_d;
                }
                else
                {
                    return ((n * middle_d + middle_n) * sign, middle_d);
                }
            }
        }
        #endregion
    }
}
