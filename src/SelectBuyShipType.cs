/*
 * On pointer press, parses this object's name as an integer ship type and hands it to _BuyShipVC.
 */
using Dev_Script;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectBuyShipType : MonoBehaviour, IPointerDownHandler
{
    public BuyShipVC _BuyShipVC;

    public void OnPointerDown(PointerEventData eventData)
    {
        _BuyShipVC.OnSelectedShipType(int.Parse(this.gameObject.name));
    }

}
