/*
 * Reads every GameScene/PopItems/PopItem element of an XML resource and builds one
 * PopContainerItem per element under Canvas/SettingsContainer. A PopContainerCtrl is added only
 * when the container has none, so a second call adds no second component. It does add a new set of
 * rows beside the old ones.
 */
using System.IO;
using System.Xml;
using UnityEngine;

namespace InterfaceClass
{
    /// <summary>
    /// 设置弹窗：按XML中GameScene/PopItems的顺序在Canvas/SettingsContainer下建立弹窗元素
    /// </summary>
    public static class PopContainerFactory
    {
        /// <summary>
        /// Items are named PopItem0, PopItem1 … in index order; the container starts closed.
        /// </summary>
        public static PopContainerItem[] createPopItems(string xmlPath)
        {
            TextAsset xmlTextAsset = Resources.Load(xmlPath, typeof(TextAsset)) as TextAsset;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new StringReader(xmlTextAsset.text));
            XmlNodeList nodeList = xmlDoc.SelectNodes("GameScene/PopItems/PopItem");
            GameObject container = GameObject.Find("Canvas").transform.Find("SettingsContainer").gameObject;
            if (container.GetComponent<PopContainerCtrl>() == null)
            {
                container.AddComponent<PopContainerCtrl>();
            }
            // An XML with no PopItem elements gives an empty array and no rows.
            PopContainerItem[] items = new PopContainerItem[nodeList.Count];
            for (int i = 0; i < items.Length; i++)
            {
                items[i] = new PopContainerItem(nodeList[i], container.transform, i);
            }
            container.SetActive(false);
            return items;
        }
    }
}
