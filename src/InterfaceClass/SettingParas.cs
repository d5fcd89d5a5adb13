/*
 * Keeps app-wide settings in static members and copies each change into Unity PlayerPrefs so it
 * survives a restart. Most properties wrap a private backing field whose setter saves a string or
 * an int under a fixed key. Others own no field and forward to static fields of MathTools,
 * Coordinate, TraverseCalculation and LevelCalculation, so those classes see a change at once.
 * Until loadPlayPrefs runs, every member holds its compiled default, so it must run before saved
 * values are expected; MainManager.Awake calls it. Booleans are saved as the text of bool.ToString
 * and read back by comparing with "True".
 */
using UnityEngine;
using Algorithm;

namespace InterfaceClass
{
    public static class SettingParas
    {
        /// <summary>
        /// Opened with Application.OpenURL by the about window's button in MainManager.
        /// </summary>
        public  static string officialUrl = "http://weibo.example/surveyofficial";

        public static float delayInterval;         //出现延时
        /// <summary>
        /// MainManager sets this to 0 while it builds the root screen of items and puts it back to
        /// 0.5 afterwards.
        /// </summary>
        public static float duration = 0.5f;
        public static float fadeTime = 20f;         //文件读取删除时间

        public static string fileName=string.Empty;        //当前页面文件名

        private static bool m_isSeniorAccount;
        /// <summary>
        /// The getter reads only the field, so loadPlayPrefs can set the field directly without
        /// causing a save.
        /// </summary>
        public static bool isSeniorAccount
        {
            get
            {
                return m_isSeniorAccount;
            }
            set
            {
                m_isSeniorAccount = value;
                PlayerPrefs.SetString("isSeniorAccount",value.ToString());
            }
        }

        private static bool m_isAutoSave;
        /// <summary>
        /// Reads as false whenever isSeniorAccount is false, even if true was stored. The setter
        /// still saves whatever it is given, so a stored true takes effect once the account becomes
        /// senior.
        /// </summary>
        public static bool isAutoSave
        {
            get {
                if (isSeniorAccount == false)
                {
                    return false;
                }
                return m_isAutoSave;
            }
            set {
                m_isAutoSave = value;
                PlayerPrefs.SetString("isAutoSave",value.ToString());
            }
        }

        private static bool m_isSexagesimal = true;
        /// <summary>
        /// Defaults to true until loadPlayPrefs finds a saved key.
        /// </summary>
        public static bool isSexagesimalForAngle
        {
            get
            {
                return m_isSexagesimal;
            }
            set
            {
                m_isSexagesimal = value;
                PlayerPrefs.SetString("isSexagesimal",value.ToString());
            }
        }

        private static bool m_isShowUnit = true;
        public static bool isShowUnit
        {
            get
            {
                return m_isShowUnit;
            }
            set
            {
                m_isShowUnit = value;
                PlayerPrefs.SetString("isShowUnit",value.ToString());
            }
        }

        /// <summary>
        /// Has no field of its own: reads and writes MathTools.Decimal and saves it as an int, so a
        /// change reaches MathTools immediately.
        /// </summary>
        public static int Decimal
        {
            get
            {
                return MathTools.Decimal;
            }
            set
            {
                MathTools.Decimal=value;
                PlayerPrefs.SetInt("Decimal",value);
            }
        }

        /// <summary>
        /// Forwards to Coordinate.isXVerticalAxis; true means X is the vertical axis, matching the
        /// notice text shown by MainManager.axisChoiceChanged.
        /// </summary>
        public static bool isXYInChina
        {
            get
            {
                return Coordinate.isXVerticalAxis;
            }
            set
            {
                Coordinate.isXVerticalAxis = value;
                PlayerPrefs.SetString("isXYInChina",value.ToString());
            }
        }

        private static bool m_isImperialUnit;
        public static bool isImperialUnit
        {
            get
            {
                return m_isImperialUnit;
            }
            set
            {
                m_isImperialUnit = value;
                PlayerPrefs.SetString("isImperialUnit", value.ToString());
            }
        }

        private static bool m_isTraverseLeft;
        public static bool isTraverseLeft
        {
            get
            {
                return m_isTraverseLeft;
            }
            set
            {
                m_isTraverseLeft = value;
                PlayerPrefs.SetString("isTraverseLeft", value.ToString());
            }
        }

        /// <summary>
        /// Forwards to TraverseCalculation.fb_allow and is saved as text because PlayerPrefs has no
        /// double type; loadPlayPrefs parses it back.
        /// </summary>
        public static double fb_allow
        {
            get
            {
                return TraverseCalculation.fb_allow;
                
            }
            set
            {
                TraverseCalculation.fb_allow = value;
                PlayerPrefs.SetString("fb_allow",value.ToString());
            }
        }

        /// <summary>
        /// Same pattern as fb_allow, backed by TraverseCalculation.T_allow.
        /// </summary>
        public static double T_allow
        {
            get
            {
                return TraverseCalculation.T_allow;
            }
            set
            {
                TraverseCalculation.T_allow = value;
                PlayerPrefs.SetString("T_allow",value.ToString());
            }
        }

        /// <summary>
        /// Suffix for lengths: "ft" when imperial, "m" otherwise, and an empty string whenever
        /// isShowUnit is false, whatever the unit system. For example isShowUnit true and
        /// isImperialUnit false gives "m".
        /// </summary>
        public static string lengthUnitStr
        {
            get
            {
                if(isShowUnit)
                {
                    if(isImperialUnit)
                    {
                        return "ft";
                    }
                    else
                    {
                        return "m";
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Millimetres whenever units are shown, independent of isImperialUnit.
        /// </summary>
        public static string lengthUnit2Str
        {
            get
            {
                if (isShowUnit)
                {
                    return "mm";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Default "TP" for level point names; this field is read and written by levelPointPrefix
        /// further down.
        /// </summary>
        private static string m_levelPointPrefix = "TP";
        /// <summary>
        /// Backed by m_traversePointPrefix, whose default "T" is declared after this property.
        /// </summary>
        public static string traversePointPrefix
        {
            get
            {
                return m_traversePointPrefix;
            }
            set
            {
                m_traversePointPrefix = value;
                PlayerPrefs.SetString("traversePointPrefix",value.ToString());
            }
        }

        
        private static string m_traversePointPrefix = "T";
        public static string levelPointPrefix
        {
            get
            {
                return m_levelPointPrefix;
            }
            set
            {
                m_levelPointPrefix = value;
                PlayerPrefs.SetString("levelPointPrefix", value.ToString());
            }
        }

        /// <summary>
        /// Defaults to 2 until a saved count is loaded.
        /// </summary>
        private static int m_sightsCount = 2;
        public static int sightsCount
        {
            get
            {
                return m_sightsCount;
            }
            set
            {
                // Saves only when the value actually changes, so assigning the same count again
                // writes nothing.
                if(m_sightsCount!=value)
                {
                    m_sightsCount = value;
                    PlayerPrefs.SetInt("sightsCount",value);
                }
            }
        }

        private static bool m_isInputDistance;
        public static bool isInputDistance
        {
            get
            {
                return m_isInputDistance;
            }
            set
            {
                m_isInputDistance = value;
                PlayerPrefs.SetString("isInputDistance", value.ToString());
            }
        }
        
        /// <summary>
        /// Forwards to LevelCalculation.fh_allow and is saved as text like fb_allow.
        /// </summary>
        public   static double fh_allow
        {
            get
            {
                return LevelCalculation.fh_allow;
            }
            set
            {
                LevelCalculation.fh_allow = value;
                PlayerPrefs.SetString("fh_allow",value.ToString());
            }
        }

        /// <summary>
        /// Copies saved values into the backing fields and the forwarded static fields; a missing
        /// key leaves the compiled default in place. Boolean fields are assigned directly rather
        /// than through their setters, so loading them does not write them back.
        /// </summary>
        public static void loadPlayPrefs()
        {
            if (PlayerPrefs.HasKey("isSeniorAccount"))
            {
                // Any stored text other than exactly "True" loads as false.
                if (PlayerPrefs.GetString("isSeniorAccount") == "True")
                {
                    m_isSeniorAccount = true;
                }
                else
                {
                    m_isSeniorAccount = false;
                }
            }

            if (PlayerPrefs.HasKey("isXYInChina"))
            {
                if (PlayerPrefs.GetString("isXYInChina") == "True")
                {
                    Coordinate.isXVerticalAxis = true;
                }
                else
                {
                    Coordinate.isXVerticalAxis = false;
                }
            }
            if (PlayerPrefs.HasKey("isAutoSave"))
            {
                if (PlayerPrefs.GetString("isAutoSave") == "True")
                {
                    m_isAutoSave = true;
                }
                else
                {
                    m_isAutoSave = false;
                }
            }

            if (PlayerPrefs.HasKey("isImperialUnit"))
            {
                if (PlayerPrefs.GetString("isImperialUnit") == "True")
                {
                    m_isImperialUnit = true;
                }
                else
                {
                    m_isImperialUnit = false;
                }
            }

            if (PlayerPrefs.HasKey("isSexagesimal"))
            {
                if (PlayerPrefs.GetString("isSexagesimal") == "True")
                {
                    m_isSexagesimal = true;
                }
                else
                {
                    m_isSexagesimal = false;
                }
            }

            if (PlayerPrefs.HasKey("isShowUnit"))
            {
                if (PlayerPrefs.GetString("isShowUnit") == "True")
                {
                    m_isShowUnit = true;
                }
                else
                {
                    m_isShowUnit = false;
                }
            }

            if (PlayerPrefs.HasKey("isTraverseLeft"))
            {
                if (PlayerPrefs.GetString("isTraverseLeft") == "True")
                {
                    m_isTraverseLeft = true;
                }
                else
                {
                    m_isTraverseLeft = false;
                }
            }

            if (PlayerPrefs.HasKey("fb_allow"))
            {
                // double.TryParse always assigns its out argument, so the result here is whatever
                // it produced from the stored string.
                double value = 50f;
                double.TryParse(PlayerPrefs.GetString("fb_allow"),out value);
                TraverseCalculation.fb_allow= value;
            }

            if (PlayerPrefs.HasKey("T_allow"))
            {
                double value = 50f;
                double.TryParse(PlayerPrefs.GetString("T_allow"), out value);
                TraverseCalculation.T_allow = value;
            }

            // Saved with SetInt by the Decimal setter, so it is read with GetInt.
            if (PlayerPrefs.HasKey("Decimal"))
            {
                MathTools.Decimal = PlayerPrefs.GetInt("Decimal");
            }

            if (PlayerPrefs.HasKey("sightsCount"))
            {
                m_sightsCount = PlayerPrefs.GetInt("sightsCount");
            }

            if (PlayerPrefs.HasKey("isInputDistance"))
            {
                if (PlayerPrefs.GetString("isInputDistance") == "True")
                {
                    m_isInputDistance = true;
                }
                else
                {
                    m_isInputDistance = false;
                }
            }

            if (PlayerPrefs.HasKey("fh_allow"))
            {
                double value = 50f;
                double.TryParse(PlayerPrefs.GetString("fh_allow"), out value);
                LevelCalculation.fh_allow = value;
            }

            // Unlike the boolean keys, both prefixes are assigned through their setters, which
            // save the same string back to PlayerPrefs.
            if(PlayerPrefs.HasKey("levelPointPrefix"))
            {
                levelPointPrefix = PlayerPrefs.GetString("levelPointPrefix");
            }

            if (PlayerPrefs.HasKey("traversePointPrefix"))
            {
                traversePointPrefix= PlayerPrefs.GetString("traversePointPrefix");
            }
        }

        /// <summary>
        /// Wraps the text in a Unity rich-text color tag for opaque red (RGBA ff0000ff), e.g.
        /// alertStr("5") gives "&lt;color=#ff0000ff&gt;5&lt;/color&gt;"; it shows as red only in a
        /// Text with rich text enabled.
        /// </summary>
        public static string alertStr(string value)
        {
            return "<color=#ff0000ff>" + value + "</color>";
        }
    }
}
