/*
 * Fills the Text labels of one results-table row, either for a levelling point with its station or
 * for a traverse point. The constructor collects the row's Text components into labels, ordered by
 * child name. Each setLabelFor... method then writes a fixed column layout into that array, using
 * a caller-supplied type value to decide which columns are filled and which are blanked.
 * Formatting depends on SettingParas flags read at call time: unit suffixes, sexagesimal or
 * decimal angles, and whether x comes before y. The row holds no other state, so any later call
 * can refill the same labels.
 */
using Algorithm;
using UnityEngine;
using UnityEngine.UI;

namespace InterfaceClass
{
    /// <summary>
    /// Wraps one row GameObject. The caller must pass an n at least one higher than the highest
    /// label index the chosen fill method writes: 3 for the small-result methods, 6 and 7 for the
    /// two levelling big-result methods, and 8, 10 and 12 for setLabelForBigResult1, 2 and 3 on
    /// traverse points. Any write beyond the array throws IndexOutOfRangeException.
    /// </summary>
    public class ResultItem
    {
        /// <summary>
        /// labels[k] is the Text on the child named "Label" + (k + 1), so labels[0] comes from
        /// Label1 and holds the id column in every layout.
        /// </summary>
        public Text[] labels;

        /// <summary>
        /// The lookup uses transform.Find with a plain child name, so each LabelN must be an
        /// immediate child of item. If one is missing, Find returns null, the GetComponent call
        /// throws, and no ResultItem is built.
        /// </summary>
        public ResultItem(GameObject item, int n)
        {
            labels = new Text[n];
            // The loop runs 1-based to match the child names. With n = 3 it looks up Label1,
            // Label2 and Label3 into indices 0, 1 and 2, and n = 0 gives an empty array with no
            // lookups.
            for (int i = 1; i <= n; i++)
            {
                labels[i - 1] = item.transform.Find("Label" + i).GetComponent<Text>();
            }
        }

        /// <summary>
        /// This is read from SettingParas on every access. A change to the setting therefore
        /// applies to the next fill call and does not rewrite labels that are already filled.
        /// </summary>
        private bool isShowUnit
        {
            get { return SettingParas.isShowUnit; }
        }

        /// <summary>
        /// Unit suffix for traverse distances, increments and coordinates: "m" when isShowUnit is
        /// on, otherwise empty. A RoundStr result R therefore shows as R + "m" or as R alone.
        /// </summary>
        private string m
        {
            get
            {
                if (isShowUnit)
                {
                    return "m";
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Short levelling row for a point without a station. labels[1] is never written here, so
        /// it keeps whatever text it held, for example a value from an earlier fill of the same
        /// row.
        /// </summary>
        public void setLabelForSmallResult1(LevelPoint levelPoint)
        {
            labels[0].text = levelPoint.id;
            // Heights here and in every levelling method append SettingParas.lengthUnitStr
            // unconditionally. The traverse methods instead use the m property, which depends on
            // isShowUnit.
            labels[2].text = MathTools.RoundStr(levelPoint.height) + SettingParas.lengthUnitStr;
        }

        /// <summary>
        /// Overload used when a station is known. The middle column shows the station's
        /// averageDeltaH, formatted with RoundStrWithSymbol as every difference value in this class
        /// is, while the height uses RoundStr.
        /// </summary>
        public void setLabelForSmallResult1(LevelPoint levelPoint, LevelStation station)
        {
            labels[0].text = levelPoint.id;
            labels[1].text = MathTools.RoundStrWithSymbol(station.averageDeltaH) + SettingParas.lengthUnitStr;
            labels[2].text = MathTools.RoundStr(levelPoint.height) + SettingParas.lengthUnitStr;
        }

        /// <summary>
        /// Same three-column layout as the station overload of setLabelForSmallResult1. The only
        /// difference is that labels[1] shows station.modifiedDeltaH instead of averageDeltaH.
        /// </summary>
        public void setLabelForSmallResult2(LevelPoint levelPoint, LevelStation station)
        {
            labels[0].text = levelPoint.id;
            labels[1].text = MathTools.RoundStrWithSymbol(station.modifiedDeltaH) + SettingParas.lengthUnitStr;
            labels[2].text = MathTools.RoundStr(levelPoint.height) + SettingParas.lengthUnitStr;
        }

        /// <summary>
        /// Six-column levelling row: station number, point id, back sights, fore sights, averaged
        /// height difference and height. type is compared with LevelType values cast to int. Any
        /// other value leaves labels[2] to labels[5] unchanged, although labels[0] and labels[1]
        /// are still overwritten.
        /// </summary>
        public void setLabelForBigResult1(int type, int stationIndex, LevelPoint point
            , LevelStation station)
        {
            // The parentheses make the addition numeric before concatenation. stationIndex 0 shows
            // "1", whereas string.Empty + stationIndex + 1 would give "01".
            labels[0].text = string.Empty + (stationIndex + 1);
            labels[1].text = point.id;

            switch (type)
            {
                // A station's first point shows the station's back-sight readings and the point
                // height. The fore-sight and difference columns are blanked, so a reused row
                // carries no values from an earlier fill.
                case (int)LevelType.stationFirstPoint:
                    labels[2].text = outputSights(station.backSights);
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = MathTools.RoundStr(point.height) + SettingParas.lengthUnitStr;
                    break;

                // Fore-sight rows, including both NonCalFlag variants, which this method lays out
                // exactly like stationPoint: fore sights, the station's averageDeltaH and the
                // point height.
                case (int)LevelType.stationPoint:
                case (int)LevelType.stationFirstPointNonCalFlag:
                case (int)LevelType.stationPointNonCalFlag:
                    labels[2].text = string.Empty;
                    labels[3].text = outputSights(station.foreSights);
                    labels[4].text = MathTools.RoundStrWithSymbol(station.averageDeltaH) + SettingParas.lengthUnitStr;
                    labels[5].text = MathTools.RoundStr(point.height) + SettingParas.lengthUnitStr;
                    break;

                // A change point shows only its back sights; the height column is blanked rather
                // than filled.
                case (int)LevelType.changePoint:
                    labels[2].text = outputSights(station.backSights);
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Seven-column variant of the levelling row. It inserts station.modifiedDeltaH after
        /// averageDeltaH, which moves the height to labels[6]. The case mapping and the handling of
        /// unmatched types are the same as in the six-column overload.
        /// </summary>
        public void setLabelForBigResult2(int type, int stationIndex, LevelPoint point
            , LevelStation station)
        {
            labels[0].text = string.Empty + (stationIndex + 1);
            labels[1].text = point.id;

            switch (type)
            {
                case (int)LevelType.stationFirstPoint:
                    labels[2].text = outputSights(station.backSights);
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = MathTools.RoundStr(point.height) + SettingParas.lengthUnitStr;
                    break;

                case (int)LevelType.stationPoint:
                case (int)LevelType.stationFirstPointNonCalFlag:
                case (int)LevelType.stationPointNonCalFlag:
                    labels[2].text = string.Empty;
                    labels[3].text = outputSights(station.foreSights);
                    labels[4].text = MathTools.RoundStrWithSymbol(station.averageDeltaH) + SettingParas.lengthUnitStr;
                    labels[5].text = MathTools.RoundStrWithSymbol(station.modifiedDeltaH) + SettingParas.lengthUnitStr;
                    labels[6].text = MathTools.RoundStr(point.height) + SettingParas.lengthUnitStr;
                    break;

                // As in the six-column version, a change point's height column stays blank, here
                // labels[6].
                case (int)LevelType.changePoint:
                    labels[2].text = outputSights(station.backSights);
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Three-column coordinate row. When isXYInChina is true, x goes to labels[1] and y to
        /// labels[2]; otherwise the two are swapped. For a point with x = 100 and y = 200, the x
        /// value appears in the second column in the first case and in the third column in the
        /// second.
        /// </summary>
        public void setLabelForSmallResult(TraversePoint point)
        {
            labels[0].text = point.id;
            if (SettingParas.isXYInChina)
            {
                labels[1].text = MathTools.RoundStr(point.actualCor.x) + m;
                labels[2].text = MathTools.RoundStr(point.actualCor.y) + m;
            }
            else
            {
                labels[2].text = MathTools.RoundStr(point.actualCor.x) + m;
                labels[1].text = MathTools.RoundStr(point.actualCor.y) + m;
            }
        }

        /// <summary>
        /// Eight-column traverse row: id, traverse angle, azimuth, distance, the deltaCor pair in
        /// labels[4]/[5], and the actualCor pair in labels[6]/[7], with each pair ordered by
        /// isXYInChina. typeIndex selects which columns are filled and which are blanked. Values
        /// other than 1 to 4 change only labels[0].
        /// </summary>
        public void setLabelForBigResult1(int typeIndex, TraversePoint point)
        {
            labels[0].text = point.id;

            // Angles throughout this class follow one rule. With isSexagesimalForAngle they go
            // through MathTools.Rad2SexagesimalDegStr with no suffix added here; otherwise they go
            // through Rad2DegStr followed by "°". Distances and coordinates use RoundStr,
            // increments use RoundStrWithSymbol, and all three are followed by m.
            switch (typeIndex)
            {
                // typeIndex 1 shows only the azimuth and the coordinates; the traverse angle,
                // distance and increments are blanked.
                case 1:  //0 非附合导线
                    labels[1].text = string.Empty;
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    // The swap rule from setLabelForSmallResult applies to every x/y pair in this
                    // class. Increments swap together with coordinates, so dx always stays paired
                    // with x.
                    if (SettingParas.isXYInChina)
                    {
                        labels[6].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[7].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break;  //0 非附合导线

                // typeIndex 2 adds the traverse angle and the distance to the azimuth and
                // coordinates, but still blanks the increments.
                case 2:  //1 非附合导线角度验算
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[6].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[7].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break;  //1 非附合导线角度验算

                // typeIndex 3 fills all eight columns, including the increment pair.
                case 3:  //2 非附合导线近似平差
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }

                    break;  //2 非附合导线近似平差

                // typeIndex 4 shows only increments and coordinates, blanking angle, azimuth and
                // distance.
                case 4:  //3 非附合导线坐标增量 近似平差
                    labels[1].text = string.Empty;
                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;

                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[6].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break;  //3 非附合导线坐标增量 近似平差
            }
        }

        /// <summary>
        /// Ten-column traverse row: id, traverse angle, azimuth, distance, the deltaCor pair in
        /// labels[4]/[5], the modifiedDeltaCor pair in labels[6]/[7], and coordinates in
        /// labels[8]/[9]. The handled typeIndex values are 1, 2, 3, 5, 6, 7, 8, 9, 12, 13 and 14;
        /// any other value, such as 4, 10 or 11, changes only labels[0]. The same number selects a
        /// different layout in each BigResult method, so case 3 here is not the layout of case 3 in
        /// setLabelForBigResult1.
        /// </summary>
        public void setLabelForBigResult2(int typeIndex, TraversePoint point)
        {
            labels[0].text = point.id;

            switch (typeIndex)
            {
                // typeIndex 1 shows the azimuth and the coordinates; every other data column from
                // labels[1] to labels[7] is blanked.
                case 1: //4 非附合导线方位角计算
                    labels[1].text = string.Empty;
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;

                    if (SettingParas.isXYInChina)
                    {
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //4 非附合导线方位角计算

                // typeIndex 2 shows angle, azimuth, distance and coordinates; both increment pairs
                // are blanked.
                case 2: //5 非附合导线角度验算
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;

                    if (SettingParas.isXYInChina)
                    {
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //5 非附合导线角度验算

                // typeIndex 3 fills all ten columns.
                case 3: //6 非附合导线准确平差
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //6 非附合导线准确平差

                // 5 and 13 share one layout: azimuth, distance and coordinates, without the
                // traverse angle or any increment.
                case 5:  //10 闭合导线，附合导线角度计算
                case 13: //14 符合导线角度计算
                    labels[1].text = string.Empty;
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break;  //10 闭合导线，附合导线角度计算 //14 符合导线角度计算

                // 6 and 14 show the traverse angle, both increment pairs and the coordinates, but
                // neither the azimuth nor the distance.
                case 6:  //11 闭合导线，附合导线终止边近似计算
                case 14: //15 符合导线终止边
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                    }

                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //11 闭合导线，附合导线终止边近似计算

                // typeIndex 7 matches typeIndex 3 except that the distance column is blanked.
                case 7:  //12 闭合导线，附合导线近似平差
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                    }
                    labels[3].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //12 闭合导线，附合导线近似平差

                // typeIndex 8 shows only id and coordinates, with labels[1] to labels[7] blank.
                case 8:  //13 闭合导线，附合导线近似平差
                    labels[1].text = string.Empty;
                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;

                    if (SettingParas.isXYInChina)
                    {
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //13 闭合导线，附合导线近似平差

                // typeIndex 9 shows both increment pairs and the coordinates, blanking angle,
                // azimuth and distance.
                case 9:  //16 符合导线近似平差
                    labels[1].text = string.Empty;
                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[7].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[6].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; // 16 符合导线近似平差

                // This case has the same body as typeIndex 8, so editing one without the other
                // makes the two rows differ.
                case 12: // 17 独立勘测导线近似平差
                    labels[1].text = string.Empty;
                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[8].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[9].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[9].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[8].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //17 独立勘测导线近似平差
            }
        }

        /// <summary>
        /// Twelve-column traverse row. modifiedAzimuth (labels[6]) and modifiedDistance (labels[7])
        /// sit between the deltaCor pair (labels[4]/[5]) and the modifiedDeltaCor pair
        /// (labels[8]/[9]), and the coordinates are in labels[10]/[11]. Only typeIndex 10, 3 and 11
        /// are handled; any other value changes only labels[0].
        /// </summary>
        public void setLabelForBigResult3(int typeIndex, TraversePoint point)
        {
            labels[0].text = point.id;

            switch (typeIndex)
            {
                // typeIndex 10 pairs the azimuth and distance with their modified values and shows
                // the coordinates. The traverse angle and both increment pairs are blanked.
                case 10: //7 非附合导线边长投影改正计算及调整之后的近似平差
                    labels[1].text = string.Empty;
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                        // The modified azimuth follows the same sexagesimal-or-decimal rule as the
                        // azimuth, so both angle columns in a row share one format.
                        labels[6].text = MathTools.Rad2SexagesimalDegStr(point.modifiedAzimuth);
                    }
                    else
                    {
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                        labels[6].text = MathTools.Rad2DegStr(point.modifiedAzimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    labels[4].text = string.Empty;
                    labels[5].text = string.Empty;
                    labels[7].text = MathTools.RoundStr(point.modifiedDistance) + m;
                    labels[8].text = string.Empty;
                    labels[9].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[10].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[11].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else {
                        labels[11].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[10].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    break; //7 非附合导线边长投影改正计算及调整之后的近似平差

                // typeIndex 3 fills all twelve columns.
                case 3: //8 非附合导线准确平差考虑坐标增量改正后
                    if (SettingParas.isSexagesimalForAngle)
                    {
                        labels[1].text = MathTools.Rad2SexagesimalDegStr(point.traverseAngle);
                        labels[2].text = MathTools.Rad2SexagesimalDegStr(point.azimuth);
                        labels[6].text = MathTools.Rad2SexagesimalDegStr(point.modifiedAzimuth);
                    }
                    else
                    {
                        labels[1].text = MathTools.Rad2DegStr(point.traverseAngle) + "°";
                        labels[2].text = MathTools.Rad2DegStr(point.azimuth) + "°";
                        labels[6].text = MathTools.Rad2DegStr(point.modifiedAzimuth) + "°";
                    }
                    labels[3].text = MathTools.RoundStr(point.distance) + m;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[8].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[9].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[10].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[11].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[9].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[8].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[11].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[10].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    // This is written after the coordinate branch, but no other statement in this
                    // case touches labels[7], so its position does not change the result.
                    labels[7].text = MathTools.RoundStr(point.modifiedDistance) + m;
                    break; //8 非附合导线准确平差考虑坐标增量改正后

                // typeIndex 11 shows the two increment pairs and the coordinates. labels[6] and
                // labels[7] are blanked at the end, after the coordinate branch, with the same
                // effect as blanking them first.
                case 11: //9 闭合导线，附合导线終止边修正后近似平差
                    labels[1].text = string.Empty;
                    labels[2].text = string.Empty;
                    labels[3].text = string.Empty;
                    if (SettingParas.isXYInChina)
                    {
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[8].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[9].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[10].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[11].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    else
                    {
                        labels[5].text = MathTools.RoundStrWithSymbol(point.deltaCor.x) + m;
                        labels[4].text = MathTools.RoundStrWithSymbol(point.deltaCor.y) + m;
                        labels[9].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.x) + m;
                        labels[8].text = MathTools.RoundStrWithSymbol(point.modifiedDeltaCor.y) + m;
                        labels[11].text = MathTools.RoundStr(point.actualCor.x) + m;
                        labels[10].text = MathTools.RoundStr(point.actualCor.y) + m;
                    }
                    labels[6].text = string.Empty;
                    labels[7].text = string.Empty;
                    break; //9 闭合导线，附合导线終止边修正后近似平差
            }
        }

        /// <summary>
        /// Joins sight readings into one multi-line cell. Each reading is followed by
        /// SettingParas.lengthUnit2Str, and readings are separated by "\n" with no trailing
        /// newline, so {a, b} gives a + unit + "\n" + b + unit. An empty array gives an empty
        /// string. Readings use the default double-to-string conversion rather than MathTools
        /// rounding, so their digit count can differ from the other columns.
        /// </summary>
        private static string outputSights(double[] sights)
        {
            string outString = string.Empty;
            for (int i = 0; i < sights.Length; i++)
            {
                // The last reading is detected by index so that the separator appears only between
                // readings.
                if (i != sights.Length - 1)
                {
                    outString += sights[i] + SettingParas.lengthUnit2Str + "\n";
                }
                else
                {
                    outString += sights[i] + SettingParas.lengthUnit2Str;
                }
            }
            return outString;
        }
    }
}
