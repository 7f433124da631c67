/*
 * Holds only the widget references of one cargo slot: item, flag, destination, fare or months
 * left, rate and warning, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cargo slot of ShipDetail1VC.
/// </summary>
public class ContractItemPointer : MonoBehaviour
{
	public Image imageContractItem;
	public Text textContractItem;
	public Image imageContractItemNationalFlag;
	public Text textContractDestination;
	public Text textContractFareOrRemainMonth;
	public Text textContractTransportRate;
	public Image imageContractWarning;
}
