using System;
using System.Collections.Generic;
using UnityEngine;

namespace HyperCasual.User
{
    /// <summary>
    /// The skins for one part, e.g. "Character".
    /// </summary>
    [Serializable]
    public class SkinGroup
    {
        [SerializeField]
        private string part;

        [SerializeField]
        private List<Skin> skins = new List<Skin>();

        public string Part { get { return part; } }

        public List<Skin> Skins { get { return skins; } }
    }
}
