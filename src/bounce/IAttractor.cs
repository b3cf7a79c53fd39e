using UnityEngine;

namespace bounce
{
    /// <summary>
    /// A point of the court that pulls players during a party mode, the more the higher its
    /// attraction.
    /// </summary>
    public interface IAttractor
    {
        Vector2 Position { get; }
        bool canAttract(PlayerEntity _oPlayer);
        float getAttraction(PlayerEntity _oPlayer);
    }
}
