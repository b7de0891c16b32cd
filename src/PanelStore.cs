/*
 * Drives the store panel. OnEnable shows the product table if the Android purchase manager is
 * connected and its inventory is loaded; otherwise it shows the error label and asks the manager
 * to load the store. BlackToFront raises the black sprite over the panel while a purchase runs,
 * and Update lowers it once Global.SharedGlobal.isPurchasing clears. Update also polls the shared
 * restore flags and fills and shows the restore panel once for each completed restore.
 */
using UnityEngine;

public class PanelStore : MonoBehaviour {

	public UITable productsTable;
	public GameObject productItemPrefab; 
	public UI2DSprite spriteBlack;
	public GameController gameController;
	public GameObject labelError;
	public GameObject storeThings;
	public GameObject panelRestored;
	public UILabel labelRestored;
	/// <summary>
	/// True from BlackToFront until the first frame in which no purchase is in progress.
	/// </summary>
	bool isBlacking = false;
	
	// Use this for initialization
	void Start () {

	}

	void Update(){

		if(!Global.SharedGlobal.isPurchasing && isBlacking){
			BlackToBack();
		}
		if(Global.SharedGlobal.isRestoreCompleted){
			if(Global.SharedGlobal.isRestoreSuccess){
				if(Global.SharedGlobal.restoredThings.Count > 0){
					string things = string.Empty;
					// Puts the comma text only between names, so A, B, C becomes "A" + comma + "B"
					// + comma + "C".
					bool isFirst = true;
					foreach(string thing in Global.SharedGlobal.restoredThings){
						if(!isFirst){
							things += XTools.CodeToText("Comma");
						}
						things+=thing;
						
						isFirst=false;
					}
					labelRestored.text = string.Format(XTools.CodeToText("RestoredSomething"), things);
				}else{
					labelRestored.text = XTools.CodeToText("RestoredNothing");
				}
			}else{
				labelRestored.text = XTools.CodeToText("RestoredNothing");
			}
			panelRestored.SetActive(true);
			Global.SharedGlobal.isRestoreCompleted = false;
		}
	}

	public void BlackToFront(){
		isBlacking = true;
		spriteBlack.depth = 100;
	}

	public void BlackToBack(){
		isBlacking = false;
		spriteBlack.depth = 0;
	}

	void OnEnable(){
		if(labelError != null){
			if(SA_Singleton<AndroidInAppPurchaseManager>.instance.IsConnectd && SA_Singleton<AndroidInAppPurchaseManager>.instance.IsInventoryLoaded){
				productsTable.gameObject.SetActive(true);
				labelError.SetActive(false);
			}else{
				productsTable.gameObject.SetActive(false);
				labelError.SetActive(true);
				SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
			}
		}
	}

	public void RestorePurchase(){
		Global.SharedGlobal.IOSRestorePurchase();
	}

}
