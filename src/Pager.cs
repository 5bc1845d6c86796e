/*
 * Steps through a set of page objects with previous, next and close buttons, restarting at the
 * first page each time the object is enabled.
 */
using UnityEngine;

public class Pager : MonoBehaviour
{
    [SerializeField]
    GameObject[] _pages;
    int _currentPage;

    [SerializeField]
    GameObject _closeButton;
    [SerializeField]
    GameObject _previousButton;
    [SerializeField]
    GameObject _nextButton;


    void OnEnable()
    {
        _currentPage = 0;

        SetPage();
    }

    void SetPage()
    {
        _closeButton.SetActive(false);
        _nextButton.SetActive(true);
        _previousButton.SetActive(true);

        // On the last page Next hides and Close shows; on the first page Previous hides. With
        // three pages, page 2 shows Previous and Close.
        if(_currentPage >= (_pages.Length - 1))
        {
            _nextButton.SetActive(false);
            _closeButton.SetActive(true);
        }
        if(_currentPage <= 0)
        {
            _previousButton.SetActive(false);
        }

        // An index stepped past either end is clamped back and the method returns, so the visible
        // page stays as it was.
        if(_currentPage >= _pages.Length)
        {
            _currentPage = _pages.Length - 1;
            return;
        }
        else if(_currentPage < 0)
        {
            _currentPage = 0;
            return;
        }
        

        for (int i = 0; i < _pages.Length; i++)
        {
            if(i == _currentPage)
            {
                _pages[i].SetActive(true);
            }
            else
            {
                _pages[i].SetActive(false);
            }
        }

    }

    public void Next()
    {
        _currentPage++;
        SetPage();
    }
    public void Previous()
    {
        _currentPage--;
        SetPage();
    }
}
