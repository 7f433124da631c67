/*
 * On pointer press, parses this object's name as an integer and passes it to g.port_vc.OnItems.
 */
using Dev_Script;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectedContractItem : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        g.port_vc.OnItems(int.Parse(this.gameObject.name));
    }
}
