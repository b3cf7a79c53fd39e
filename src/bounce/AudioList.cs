/*
 * Stores a list of narration sounds with no repeated clip and hands them out one at a time in
 * shuffled order. Add and AddByTool both skip a clip that is already present. On its first call
 * GetAudioClip builds a queue from a shuffled index list. It then rotates through that queue,
 * stamping each returned sound with this asset's narration priority.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace bounce
{
    [CreateAssetMenu(fileName = "AudioTool", menuName = "ScriptableObjects/AudioList", order = 1)]
    public class AudioList : ScriptableObject,   IInitializable
    {
        [SerializeField] private NarrationPriority m_eNarrationPriority = NarrationPriority.High;
        [SerializeField] private List<NarrationSound> _audioList = new List<NarrationSound>();
        [SerializeField] private AudioTool _audioTool;

        /// <summary>
        /// Filled with 0..Count-1 only while it is empty, so later calls reshuffle the same indexes
        /// in place.
        /// </summary>
        [NonSerialized] private List<int> m_oIndexList = new List<int>();  //used as a not-rtatic local var for persistance between calls
        [NonSerialized] private Queue<int> m_oQueue;

        public NarrationPriority NarrationPriority => m_eNarrationPriority;

        [NonSerialized] private Queue<NarrationSound> m_qAudioQueue;   //just temporal. we'll delete it


        public void Initialize()
        {
        }

        public void Add(AudioClip audioClip, string literalString)
        {
            // Duplicates are matched by clip only, so re-adding a clip with a different literal
            // string keeps the old entry.
            if (_audioList.Exists(x => x.Clip == audioClip))
            {
                return;
            }
            _audioList.Add(new NarrationSound(audioClip, literalString));
        }

        public void AddByTool(AudioClip audioClip, string literalString)
        {
            if (_audioList.Exists(x => x.Clip == audioClip))
            {
                return;
            }
            _audioList.Add(new NarrationSound(audioClip, literalString));
        }

        public List<NarrationSound> GetList()
        {
            return _audioList;
        }

        public List<AudioClip> GetAudioClips()
        {
            return _audioList.Select(audio => audio.Clip).ToList();
        }

        public NarrationSound GetAudioClip()
        {
            if(m_oQueue == null)
            {
                // Built once, lazily; clips added after this point never enter the rotation.
                m_oQueue = new Queue<int>(GetShuffledIndexes());
            }
            NarrationSound oNarrationSoundClip = new NarrationSound();
            if(m_oQueue.TryDequeue(out int iRandomClip))
            {
                oNarrationSoundClip = _audioList[iRandomClip];
                oNarrationSoundClip.NarrationPriority = m_eNarrationPriority;
                // Putting the index back at the tail makes the order cycle; for example, shuffled
                // [2,0,1] yields 2, 0, 1, 2, 0 and so on.
                m_oQueue.Enqueue(iRandomClip);
                return oNarrationSoundClip;
            }
            else
            {
                // Reached only when the list was empty at the first call; the returned sound is
                // newly constructed and gets no priority.
                DebugManager.log("No audio clip found", eLogFlags.TALREFEN);
                return oNarrationSoundClip;
            }
        }

        private List<int> GetShuffledIndexes()
        {
            if (m_oIndexList.Count == 0)
            {
                for(int j = 0; j < _audioList.Count; j++)
                {
                    m_oIndexList.Add(j);
                }
            }
            //shuffle the list using a preexisting method we've created
            RandomUtils.shuffle(m_oIndexList);   //this method takes any list as an argument, it's very flexible
            return m_oIndexList;
        }

        public void Clear()
        {
            _audioList.Clear();
        }
    }
}
