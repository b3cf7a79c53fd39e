/*
 * Exposes setters that a caller uses to restyle one player marker: alpha through its canvas group,
 * which covers every child, plus image color, text, indicator rotation and an animator state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace bounce
{
public class PlayerMarkerIndicator : MonoBehaviour
{
    [SerializeField]
    CanvasGroup _canvasGroup;
    [SerializeField]
    RectTransform _visualIndicator;
    [SerializeField]
    TMP_Text _markerText;
    [SerializeField]
    Image _markerImage;
    [SerializeField]
    Animator _markerAnimator;

    RectTransform _rectTransform;

    private void Awake()
    {
         _rectTransform = GetComponent<RectTransform>();
    }

    public void FadeInAlpha()
    {

    }

    public void FadeOutAlpha()
    {

    }

    public void SetMarkerAlpha(float aplha)
    {
        _canvasGroup.alpha = aplha;
    }

    public void SetMarkerColor(Color color)
    {
        _markerImage.color = color;
    }

    /// <summary>
    /// The vector is applied as Euler angles in degrees, not as a direction to face.
    /// </summary>
    public void RotateMarker(Vector3 direction)
    {
        _visualIndicator.localEulerAngles = direction;
    }

    public void SetMarkerText(string markerText)
    {
        _markerText.text = markerText;
    }

    public void PlayMarkerAnimation(string sAnim)
    {
        _markerAnimator.Play(sAnim);
    }
}
}
