/*
 * Loads Sprites from Resources into UI Images when this component is enabled and releases them
 * when it is disabled. Each entry in the inspector list pairs a Resources path with an Image.
 * Loading runs asynchronously as a coroutine started on this component, and the Image is enabled
 * once its sprite arrives. Unloading hides the Image, clears its sprite and unloads that sprite
 * asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace bounce
{
    public class TextureLoadUnload : MonoBehaviour
    {

        [Serializable]
        public class TextureReference
        {
            [SerializeField]
            private string m_sPath;

            [SerializeField]
            private Image  m_oImage;

            public void load(MonoBehaviour _oMono)
            {
                // The coroutine runs on the MonoBehaviour passed in, not on this plain
                // serializable object.
                _oMono.StartCoroutine(loadAsync());
            }

            private IEnumerator loadAsync()
            {
                ResourceRequest oResourceRequest    = Resources.LoadAsync<Sprite>(m_sPath);
                yield return oResourceRequest;

                m_oImage.sprite                     = oResourceRequest.asset as Sprite;
                // The Image is switched on only after the assignment, even when the cast yielded
                // null.
                m_oImage.enabled                    = true;
            }
            
            public void unload()
            {
                // The sprite is saved before the Image's reference is cleared so the asset can
                // still be unloaded.
                Sprite oSprite              = m_oImage.sprite;
                m_oImage.enabled            = false;
                m_oImage.sprite             = null;
                Resources.UnloadAsset(oSprite);
            }
        }

        [SerializeField]
        private List<TextureReference> m_aoReferences   = new List<TextureReference>();


        private void OnEnable()
        {
            foreach (TextureReference oTextureReference in m_aoReferences)
            {
                oTextureReference.load(this);
            }
        }

        private void OnDisable()
        {
            foreach (TextureReference oTextureReference in m_aoReferences)
            {
                oTextureReference.unload();
            }
        }
    }
}
