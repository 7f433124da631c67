using UnityEngine;

/// <summary>
/// The urgent shipment request window.
/// </summary>
public class UrgentShippmentRequestVC : MonoBehaviour
{
	void Awake()
	{
		g.urgent_shippment_request_vc = this;
	}
}
