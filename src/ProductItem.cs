/*
 * One store row for a product id. It copies the title and price from the Android purchase
 * manager's inventory. BuyProduct sets the shared purchasing flag, starts the purchase and raises
 * the black cover in the parent PanelStore. For the "no_ad" product, the row shows the purchased
 * text and disables its button once Global.SharedGlobal.noAds is set.
 */
using UnityEngine;

public class ProductItem : MonoBehaviour {

	public string productId = string.Empty;
	public UILabel descLabel;
	public UILabel priceLabel;
	public UIButton button;
	bool noAds = false;
	// Use this for initialization
	void Start () {
		SetProduct(productId);
	}

	public void SetProduct(string productId){

		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productId)!=null){
			string desc = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productId).title;

			// Cuts the title at the first ASCII or full-width opening parenthesis, so "Coins
			// (Game)" becomes "Coins " with the trailing space kept.
			int t = desc.IndexOf('(');
			if(t >= 0){
				desc = desc.Substring(0, t);
			}
			t = desc.IndexOf('（');
			if(t >= 0){
				desc = desc.Substring(0, t);
			}
			descLabel.text = desc;
			priceLabel.text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productId).price;
			if(productId.CompareTo("no_ad")==0 && Global.SharedGlobal.noAds){
				priceLabel.text = XTools.CodeToText("Purchased");
				button.GetComponent<BoxCollider>().enabled = false;
				button.GetComponent<UI2DSprite>().color = Color.gray;

			}
		}
	}

	public void BuyProduct(){
		if(!string.IsNullOrEmpty(productId)){
			Global.SharedGlobal.isPurchasing = true;
			SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(productId);
			NGUITools.FindInParents<PanelStore>(gameObject).BlackToFront();
		}

	}

	// Update is called once per frame
	void Update () {
		// Runs each frame only for the "no_ad" row whose details exist, so its label and button
		// follow the shared noAds flag.
		if(SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productId)!=null && productId.CompareTo("no_ad")==0){
			if(!noAds && Global.SharedGlobal.noAds){
				priceLabel.text = XTools.CodeToText("Purchased");
				button.GetComponent<BoxCollider>().enabled = false;
				button.GetComponent<UI2DSprite>().color = Color.gray;
				
			}else{
				priceLabel.text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(productId).price;
				button.GetComponent<BoxCollider>().enabled = true;
				button.GetComponent<UI2DSprite>().color = Color.white;
			}
		}
	}
}
