/*
 * Starts an Android in-app purchase for one of four acorn packs and routes the billing result to
 * SManager. AndroidPay stores the item and key in static fields, maps the item to a product code
 * and calls the Java billing class; OnAndroidPayResult later reads those same fields.
 */
using System.Security.Cryptography;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    static string key = null;

    void Start()
    {
    }

    void Update()
    {
    }

    #region Android Pay
    /// <summary>
    /// Shared with the result handler, so it holds the item from the most recent AndroidPay call.
    /// </summary>
    static string item = null;
    static internal void AndroidPay(string sItem, string sKey)
    {
        item = sItem;
        key = sKey;

        string[] productCode = { "5019968", "5019969", "5019970", "5019971" };
        string productId = string.Empty;
        // Drops the item's last four characters before comparing with the sacorn names; with no
        // match, productId stays empty.
        string originItem = item.Substring(0, item.Length - 4);

        if (originItem == objectTypes.sacorn1.ToString())
        {
            productId = productCode[0];
        }
        else if (originItem == objectTypes.sacorn2.ToString())
        {
            productId = productCode[1];
        }
        else if (originItem == objectTypes.sacorn3.ToString())
        {
            productId = productCode[2];
        }
        else if (originItem == objectTypes.sacorn4.ToString())
        {
            productId = productCode[3];
        }

        using (AndroidJavaClass jc = new AndroidJavaClass("com.belrolin.lumberwhack_cn.Billing"))
        {
            jc.CallStatic("purchase", productId, "PurchaseManager", "OnAndroidPayResult");
        }
    }

    private void OnAndroidPayResult(string result)
    {
        // 결제 성공 - 0, 취소 - 2, 실패 - 1

        if (result == "0")
        {
            SManager.PC(item, key);
        }
        else if (result == "2")
        {
            SManager.PCancelled();
        }
        else
        {
            SManager.PFailed(item, false);
        }
    }
    #endregion
}
