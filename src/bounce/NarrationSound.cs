/*
 * Holds an audio clip with a text string and a narration priority, lets Unity serialize the clip,
 * flag and string, and compares values using only the clip and the test flag.
 */
using System;
using UnityEngine;

namespace bounce
{
    [Serializable]
    public struct NarrationSound : IEquatable<NarrationSound>
    {
        [SerializeField]
        private AudioClip clip;
        [SerializeField]
        private bool test;
        [SerializeField]
        private string _literalString;

        /// <summary>
        /// Unity does not serialize this private field because it has no SerializeField attribute,
        /// so it keeps the enum's default unless set through the property or the constructor.
        /// </summary>
        NarrationPriority eNarrationPriority;

        public NarrationPriority NarrationPriority { get => eNarrationPriority; set => eNarrationPriority = value; }
        public AudioClip Clip { get => clip; set => clip = value; }
        public string LiteralString { get => _literalString; set => _literalString = value; }

      
     

        /// <summary>
        /// The test flag always starts false, and the priority always starts as Background.
        /// </summary>
        public NarrationSound(AudioClip clip,string literalString)
        {
            this.clip = clip;
            this.test = false;
            this._literalString = literalString;
            eNarrationPriority = NarrationPriority.Background;
        }


        #region IEquatable implementation

        /// <summary>
        /// Two sounds with the same clip and flag are equal even when their strings or priorities
        /// differ.
        /// </summary>
        public bool Equals(NarrationSound other)
        {
            return object.Equals(clip, other.clip) && test == other.test;
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj is NarrationSound)
            {
                NarrationSound other = (NarrationSound)obj;
                return Equals(other);
            }
            return false;
        }

        public override int GetHashCode()
        {          
            // Hashes the same two fields that Equals compares, so equal sounds give equal hashes.
            return System.HashCode.Combine(clip, test);
        }
    }
}
