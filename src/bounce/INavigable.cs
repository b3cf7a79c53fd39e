using System;
using UnityEngine;

namespace bounce
{
    /// <summary>
    /// An element that MatrixNavigator moves focus over. m_aoNeighbors is a 3x3 grid around the
    /// element: [0,1] up, [2,1] down, [1,0] left, [1,2] right; Navigate takes such a grid index.
    /// </summary>
    public interface INavigable
    {
        Action<INavigable, bool, bool> OnHovered { get; set; }
        Action<INavigable, bool> OnPressed { get; set; }
        bool m_bCanHover { get; set; }
        bool m_bIsPressed { get; set; }
        INavigable[,] m_aoNeighbors { get; set; }

        INavigable Navigate(Vector2 pos, bool bLeftPlayer = false);
        INavigable Hovered(bool hovered = true, bool bRightPlayer = true);
        void Press(bool pressed, bool bWithAudio = true);
        void SetPressed();
        bool CanNavigate();
        void SetNeighbors(INavigable[,] aoNeighbors);
    }
}
