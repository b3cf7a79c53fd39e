/*
 * Serializable reference that loads a Texture2D from Resources by path into a named material
 * property and clears it again. The load runs as a coroutine on the MonoBehaviour passed to load,
 * and the property is set only after the request completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public class Texture2DReference
    {
        [SerializeField]
        private string m_sPath;

        [SerializeField]
        public Material m_oMaterial;
        [SerializeField]
        public string m_sParam;

        private Texture2D  m_oTexture;

        public void load(MonoBehaviour _oMono)
        {
            _oMono.StartCoroutine(loadAsync());
        }

        private IEnumerator loadAsync()
        {
            ResourceRequest oResourceRequest    = Resources.LoadAsync<Texture2D>(m_sPath);
            yield return oResourceRequest;

            // The as-cast yields null when nothing is found at the path or the asset is not a
            // Texture2D, and that null is what the material receives.
            m_oTexture                          = oResourceRequest.asset as Texture2D;
            m_oMaterial.SetTexture(m_sParam, m_oTexture);
        }
        public void unload()
        {
            // The property is cleared before the texture is unloaded, so the material no longer
            // points at the released asset.
            m_oMaterial.SetTexture(m_sParam, null);
            Resources.UnloadAsset(m_oTexture);
        }
    }
}
