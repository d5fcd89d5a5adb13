/*
 * Binds the input rows made by HeightHItem.addVItems to one levelling point and moves values
 * between the rows and the point. The constructor finds the rows by their generated names, labels
 * them according to the point's type and fills them from the point. setLevelPoint parses the rows
 * back, storing unparsable text as 0. destroy saves the rows and then removes them, while
 * destroyWithoutSaving only removes them. Editing the point name relabels the toggle, and for
 * types 2 and 3 it also resets the prefix and dotCount used to name the next new point.
 */
using Algorithm;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace InterfaceClass {
    public class HeightVItems {
        public InputField dotInput;
        public InputField[] inputs;
        public Text[] indicationLbs;
        public Text[] unitLbs;
        public HeightHItem hItem;
        /// <summary>
        /// n must equal hItem.inputsCount and the rows named for the current HeightHItem.Count must already
        /// exist, or Find returns null.
        /// </summary>
        public HeightVItems(int n,HeightHItem hItem,Transform vTransform) {
            this.hItem = hItem;
            dotInput = vTransform.Find("DotInput").GetComponentInChildren<InputField>();
            dotInput.text = levelPoint.id;
            inputs = new InputField[n];
            unitLbs = new Text[n];
            indicationLbs = new Text[n];
            // addVItems has just incremented Count, so this prefix matches only the rows made for
            // this form.
            string rowPrefix = "InputItem" + HeightHItem.Count;
            for (int i = 1; i <= n; i ++) {
                string rowPath = rowPrefix + "-" + i + "/";
                inputs[i - 1] = vTransform.Find(rowPath + "Input").GetComponent<InputField>();
                unitLbs[i - 1] = vTransform.Find(rowPath + "Label2").GetComponent<Text>();
                indicationLbs[i - 1] = vTransform.Find(rowPath + "Label1").GetComponent<Text>();
                unitLbs[i - 1].gameObject.SetActive(SettingParas.isShowUnit);
            }

            Sprite numberImg = StaticFunctions.getSpriteInResources("Pics/UIPics/RuleImage");
            Sprite heightImg = StaticFunctions.getSpriteInResources("Pics/UIPics/RuleImage");

            // With sightsCount 2: type 1 puts the height in slot 0 and backSights[0..1] in slots
            // 1-2, and type 5 does the same with foreSights. Types 3 and 4 use slots 0-1 for
            // foreSights, and type 2 lists foresights before backsights.
            switch (typeIndex) {
                case 1:
                    indicationLbs[0].text = "已知高程";
                    indicationLbs[0].transform.parent.Find("Image").GetComponent<Image>().sprite = heightImg;
                    unitLbs[0].text = "m";
                    inputs[0].text = string.Empty + levelPoint.height;
                    // Slot 0 holds the height, so reading i-1 goes into slot i.
                    for(int i = 1; i <= sightsCount; i++) {
                        indicationLbs[i].text = "后视读数" + i;
                        indicationLbs[i].transform.parent.Find("Image").GetComponent<Image>().sprite = numberImg;
                        inputs[i].text = string.Empty + levelPoint.backSights[i - 1];
                        unitLbs[i].text = "mm";
                    }
                    
                    break;
                case 2:
                    for (int i = 1; i <= sightsCount; i++) {
                        indicationLbs[i - 1].text = "前视读数" + i;
                        indicationLbs[i - 1].transform.parent.Find("Image").GetComponent<Image>().sprite = numberImg;
                        inputs[i - 1].text = string.Empty + levelPoint.foreSights[i - 1];
                        unitLbs[i - 1].text = "mm";
                    }
                    
                    // For type 2, rows sightsCount+1 to 2*sightsCount hold the backsights; with 2
                    // sights, rows 3 and 4 map to backSights[0] and backSights[1].
                    for(int i = sightsCount + 1; i <= sightsCount * 2; i++) {
                        indicationLbs[i - 1].text = "后视读数" + (i - sightsCount);
                        indicationLbs[i - 1].transform.parent.Find("Image").GetComponent<Image>().sprite = numberImg;
                        inputs[i - 1].text = string.Empty + levelPoint.backSights[i - sightsCount - 1];
                        unitLbs[i - 1].text = "mm";
                    }
                    break;
                case 3:
                case 4:
                    for (int i = 1; i <= sightsCount; i++) {
                        indicationLbs[i - 1].text = "前视读数" + i;
                        indicationLbs[i - 1].transform.parent.Find("Image").GetComponent<Image>().sprite = numberImg;
                        inputs[i - 1].text = string.Empty + levelPoint.foreSights[i - 1];
                        unitLbs[i - 1].text = "mm";
                    }
                    
                    break;
                case 5:
                    indicationLbs[0].text = "已知高程";
                    indicationLbs[0].transform.parent.Find("Image").GetComponent<Image>().sprite = heightImg;
                    unitLbs[0].text = "m";
                    inputs[0].text = string.Empty + levelPoint.height;
                    for (int i = 1; i <= sightsCount; i++) {
                        indicationLbs[i].text = "前视读数" + i;
                        indicationLbs[i].transform.parent.Find("Image").GetComponent<Image>().sprite = numberImg;
                        inputs[i].text = string.Empty + levelPoint.foreSights[i - 1];
                        unitLbs[i].text = "mm";
                    }
                    break;
            }
            
            // The last slot is the distance row for types 1 and 2 only: slot 3 for type 1 and slot
            // 4 for type 2 when there are 2 sights. It is filled even when setDistanceInputActive
            // hides it.
            if (typeIndex == 1 || typeIndex == 2) {
                Sprite distanceImg = StaticFunctions.getSpriteInResources("Pics/UIPics/DistanceImage");
                indicationLbs[n - 1].text = "距下一点距离";
                indicationLbs[n - 1].transform.parent.Find("Image").GetComponent<Image>().sprite = distanceImg;
                inputs[n - 1].text = string.Empty + levelPoint.distance;
                unitLbs[n - 1].text = "m";
            }
            setDistanceInputActive();
            
            // The same dot input field is found by every form, so old listeners are dropped first.
            // Without this, each edit would also run the handlers of earlier forms and relabel
            // their items.
            dotInput.onEndEdit.RemoveAllListeners();
            dotInput.onEndEdit.AddListener(dotInputEnded);
        }
        private int sightsCount {
            get { return SettingParas.sightsCount; }
        }
        private bool isDistance {
            get { return SettingParas.isInputDistance; }
        }
        private int typeIndex {
            get { return hItem.typeIndex; }
        }
        private LevelPoint levelPoint {
            get { return hItem.levelPoint; }
        }
        /// <summary>
        /// Reapplies isShowUnit to a form that is already built.
        /// </summary>
        public void setUnitLbActive() {
            for (int i = 0; i < unitLbs.Length; i++)
                unitLbs[i].gameObject.SetActive(SettingParas.isShowUnit);
        }

        /// <summary>
        /// Toggles the whole distance row, including its labels, and not just the field. A hidden
        /// row keeps its text, and setLevelPoint then skips it.
        /// </summary>
        public void setDistanceInputActive() {
            if (typeIndex == 1 || typeIndex == 2)
                inputs[inputs.Length - 1].transform.parent.gameObject.SetActive(SettingParas.isInputDistance);
        }
        /// <summary>
        /// Saving must come first, because this is the only place the point is updated from the
        /// fields. The loop starts at 1, so the first child of the dot input's grandparent stays,
        /// and Destroy removes the other children at the end of the frame.
        /// </summary>
        public void destroy() {
            setLevelPoint();
            Transform vItemParent = dotInput.transform.parent.parent;
            for (int i = 1; i < vItemParent.childCount; i++) {
                GameObject destroyItem = vItemParent.GetChild(i).gameObject;
                GameObject.Destroy(destroyItem);
            }
        }

        /// <summary>
        /// If the name text is empty, the old id is kept. TryParse sets value to 0 when the text is
        /// not a number, so a blank or bad field stores 0 instead of keeping the old reading. Slots
        /// mirror the constructor: for type 2 with 2 sights, slots 0-1 go to foreSights and slots
        /// 2-3 to backSights.
        /// </summary>
        public void setLevelPoint() {
            if (dotInput.text != string.Empty)
                levelPoint.id = dotInput.text;
            double value = 0;
            switch (typeIndex) {
                case 1:
                    double.TryParse(inputs[0].text, out value);
                    levelPoint.height = value;
                    for (int i = 0; i < sightsCount; i++) {
                        value = 0;
                        double.TryParse(inputs[i + 1].text, out value);
                        levelPoint.backSights[i] = value;
                    }
                    break;
                case 2:
                    value = 0;
                    for (int i = 0; i < sightsCount; i++) {
                        value = 0;
                        double.TryParse(inputs[i].text, out value);
                        levelPoint.foreSights[i] = value;
                    }
                    for(int i = sightsCount; i < sightsCount * 2; i++) {
                        value = 0;
                        double.TryParse(inputs[i].text, out value);
                        levelPoint.backSights[i - sightsCount] = value;
                    }
                    break;
                case 3:
                case 4:
                    value = 0;
                    for (int i = 0; i < sightsCount; i++) {
                        value = 0;
                        double.TryParse(inputs[i].text, out value);
                        levelPoint.foreSights[i] = value;
                    }
                    break;
                case 5:
                    value = 0;
                    double.TryParse(inputs[0].text, out value);
                    levelPoint.height = value;
                    for (int i = 0; i < sightsCount; i++) {
                        value = 0;
                        double.TryParse(inputs[i + 1].text, out value);
                        levelPoint.foreSights[i] = value;
                    }
                    break;
            }

            // Types 3 to 5 have no distance row, and a hidden distance row leaves the stored
            // distance unchanged.
            if (typeIndex > 2 || !isDistance)
                return;
            value = 0;
            double.TryParse(inputs[inputs.Length - 1].text, out value);
            levelPoint.distance = value;
        }

        /// <summary>
        /// Removes the same children as destroy but writes nothing back, so any edits in the form
        /// are lost.
        /// </summary>
        public void destroyWithoutSaving() {
            Transform vItemParent = dotInput.transform.parent.parent;
            for (int i = 1; i < vItemParent.childCount; i++) {
                GameObject destroyItem = vItemParent.GetChild(i).gameObject;
                GameObject.Destroy(destroyItem);
            }
        }

        /// <summary>
        /// Builds a fresh set of rows for the same point; existing rows are not removed here.
        /// </summary>
        public void addNewItems() {
            hItem.addVItems();
        }

        /// <summary>
        /// Only the toggle label changes here. levelPoint.id is set later by setLevelPoint, while a
        /// linked item's id is set at once. Types 1, 4 and 5 keep the second label line, and types
        /// 2 and 3 derive the prefix for new point names from the typed name.
        /// </summary>
        public void dotInputEnded(string valueStr) {
            hItem.hItemLb.text = valueStr;
            if(typeIndex == 1 || typeIndex == 4 || typeIndex == 5)
                hItem.hItemLb.text += "\n已知";
            else
                SettingParas.levelPointPrefix = separateNumInStr(valueStr);
            if (hItem.relevantHItem != null) {
                hItem.relevantHItem.hItemLb.text = hItem.hItemLb.text;
                hItem.relevantHItem.levelPoint.id = valueStr;
            }
        }
        /// <summary>
        /// Splits a name into a prefix and a number by reading up to three digits from the first
        /// digit, then sets dotCount to one more than that number. The name 7 gives an empty prefix
        /// and dotCount 8, TP12 gives TP and 13, and A1234 reads only 123, giving A and 124. A name
        /// with no digit keeps the current prefix and leaves dotCount unchanged.
        /// </summary>
        private static string separateNumInStr(string str) {
            int n = 0;
            if (int.TryParse(str, out n)) {
                HeightHItem.dotCount = n + 1;
                return string.Empty;
            }

            int count = str.Length;
            for (int i = 0; i < str.Length; i++) {
                int value = 0, longer;
                if (int.TryParse(str.Substring(i, 1), out value)) {
                    if (i + 1 < count) {
                        if(int.TryParse(str.Substring(i, 2), out longer)) {
                            value = longer;
                            if(i + 2 < count && int.TryParse(str.Substring(i, 3), out longer)) {
                                value = longer;
                            }
                        }
                    }
                    HeightHItem.dotCount = value + 1;
                    return str.Substring(0, i);
                }
            }

            return SettingParas.levelPointPrefix;
        }
    }
}
