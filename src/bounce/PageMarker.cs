/*
 * Page indicator that is shown only when there is more than one page. The down arrow appears while
 * later pages exist, the up arrow while earlier pages exist, and the label is one-based.
 */
using UnityEngine;

namespace bounce
{
public class PageMarker : MonoBehaviour
{
    public RTLTMPro.RTLTextMeshPro pageText;
    public GameObject m_page;
    public GameObject m_pageUp;
    public GameObject m_pageDown;

    public void SetVisible( bool value)
    {
        m_page.SetActive(value);
    }
    public void UpdateMarker(int currentPage, int numPages)
    {
        m_page.SetActive(numPages > 1 );

        m_pageDown.SetActive(currentPage < numPages - 1);
        m_pageUp.SetActive(currentPage > 0);
        // currentPage is zero-based: page 2 of 5 shows "3/5" with both arrows active.
        pageText.text = (currentPage + 1).ToString() + "/" + (numPages ).ToString();

    }
}
}
