/*
 * Serializable list of the playoff match-ups that make up one bracket round.
 */
using System.Collections.Generic;

namespace bounce
{
    [System.Serializable]
    public class PlayOffsBracketMatches
    {
        public List<PlayOffsMatchUp> oBracketMatches = new List<PlayOffsMatchUp>();
    }
}
