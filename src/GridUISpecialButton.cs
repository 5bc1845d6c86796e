/*
 * Component with no fields or methods; adding it gives no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridUISpecialButton : MonoBehaviour
{
    

}
