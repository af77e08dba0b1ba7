using System.Collections.Generic;
using UnityEngine;

namespace SLGSanGuo.DataClass
{
    /// <summary>
    /// The text table (bundle asset "TextDatas").
    /// </summary>
    public class TextDatas : ScriptableObject
    {
        public List<TextData> list = new List<TextData>();
    }
}
