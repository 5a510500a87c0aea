/*
 * Holds the data of one list cell, filled by ScrollItemUpdate.SetItemData, and shows its name on
 * wrapperLabel when one is set.
 */
using UnityEngine;

public class WrapperDetail : MonoBehaviour {

	public UILabel wrapperLabel;
	public string objectName;
	public string objectType;
	public string objectImage;
	public string objectGroup;
	public string objectOther;
	public string objectDetail;

	public void changeLabel(string lbl)
	{
		if (wrapperLabel != null )
		{
			wrapperLabel.text = lbl;
		}
	}
}
