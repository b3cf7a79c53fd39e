using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace bounce
{
    [CreateAssetMenu(fileName = "AudioTool", menuName = "ScriptableObjects/AudioTool", order = 1)]
    public class AudioTool : ScriptableObject
    {
        [SerializeField] private List<AudioList> _audioLists;
        [SerializeField] private List<AudioClip> _audiosToAdd;
       
        public string sFolderName;
        public List<string> sFlodersNames = new List<string>();
        public string sPreFixSO;
        private List<AudioClip> m_oNonFoundAudioListsClip = new List<AudioClip>();
        [SerializeField] private List<string> m_sAudioKeys = new List<string>();
        [SerializeField] private string m_sSubFix;
        private Dictionary<string, List<AudioClip>> m_sAudioListsClip = new Dictionary<string, List<AudioClip>>();

        // audio list that contains every audio clip that were not found in the default list
        [SerializeField] private AudioList m_oNonFoundAudioList;

        [Button(ButtonSizes.Large)]
        public void FilterAndAddAudios()
        {
        }

        [Button(ButtonSizes.Large)]
        public void CreateAudioKeysAndAudioList(string sSubFix, string folderName)
        {
        }

        [Button(ButtonSizes.Large)]
        public void FixAudioListNames()
        {
        }   


        [Button(ButtonSizes.Large)]
        public void ClearAllAudios(bool YOU_SURE)
        {
        }

        public void CreateAllNarratorSOs()
        {

        }

        void CreateAllNarrationAudioLists(string sufix, string folderName)  //to be only called by this class!
        {
        }

        private bool AssetExists(string assetName)
        {
            return false;
        }
    }
}
