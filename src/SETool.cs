/*
 * Builds the parts of a payment URL. The signature is the lowercase MD5 hex of formatted fields.
 * The escaped callback URL carries an order id made from the server time and the user id. The pay
 * URL combines both with the item's label and price. Other helpers escape URLs, Base64-encode
 * UTF-8 text and turn a loaded texture into a sprite.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class SETool
{
    public static string GetEncodeUrl(string s)
    {
        return WWW.EscapeURL(s);
    }

    public static string GetUtfEncode(string s)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(s);
        return Convert.ToBase64String(bytes);
    }

    public static string GetMd5Hash(string inputString)
    {
        HashAlgorithm mD = MD5.Create();
        byte[] array = mD.ComputeHash(Encoding.UTF8.GetBytes(inputString));
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < array.Length; i++)
        {
            // "X2" writes each byte as two uppercase hex digits, so the 16-byte digest becomes 32
            // characters, for example 0xAB gives "AB".
            stringBuilder.Append(array[i].ToString("X2"));
        }
        return stringBuilder.ToString().ToLower();
    }

    public static string GetFHLSIG(int itemId)
    {
        string text = LSUIHandler.Inst.StringBuilderAppendFormat(GameSetting.Inst.FhlSigFormat, new object[] {
            GameSetting.Inst.FhlGameCode,
            itemId,
            Datatable.Inst.dtCrystalCharge[itemId].FHLPriceCoin,
            GameSetting.Inst.FhlHashKey
        });
        // The signature covers game code, item id, price and hash key, in the order the format
        // string expects them.
        return GetMd5Hash(text);
    }

    public static string GetFHLURL(int itemId)
    {
        string arg = string.Empty;
        // Type 1 is labelled by crystal count, so 100 gives "100Crystal". Type 4 is labelled by
        // gold. Any other type uses Desc.
        if (Datatable.Inst.dtCrystalCharge[itemId].Type == 1)
        {
            arg = Datatable.Inst.dtCrystalCharge[itemId].CrystalValue.ToString() + "Crystal";
        }
        else if (Datatable.Inst.dtCrystalCharge[itemId].Type == 4)
        {
            arg = Datatable.Inst.dtCrystalCharge[itemId].GoldValue.ToString() + "Gold";
        }
        else
        {
            arg = Datatable.Inst.dtCrystalCharge[itemId].Desc;
        }
        // The callback and next URLs arrive escaped, so they stay whole as single values inside
        // this URL.
        string text = LSUIHandler.Inst.StringBuilderAppendFormat(GameSetting.Inst.FhlPayUrl, new object[] {
            GameSetting.Inst.FhlGameCode,
            itemId,
            arg,
            Datatable.Inst.dtCrystalCharge[itemId].FHLPriceCoin,
            GetFHLSIG(itemId),
            GetCallbackUrl(itemId),
            GetEncodeUrl(GameSetting.Inst.FhlNextUrl)
        });
        return text;
    }

    public static string GetCallbackUrl(int itemId)
    {
        // The order id includes the server time at the moment of the call, so separate calls can
        // produce different ids.
        string orderId = LSUIHandler.Inst.StringBuilderAppendFormat(GameSetting.Inst.FhlOrderId, new object[] {
            LSHandler.Inst.serverTime.ToString(),
            LSHandler.Inst.user.uidUser
        });
        string arg = LSUIHandler.Inst.StringBuilderAppendFormat(GameSetting.Inst.FhlPayCallbackURL, new object[] {
            itemId,
            Datatable.Inst.dtCrystalCharge[itemId].FHLPriceCoin,
            LSHandler.Inst.user.uidUser,
            orderId
        });
        string result = WWW.EscapeURL(arg);
        return result;
    }

    public static void LoadSprite(string fn, Action<Sprite> cb)
    {
        ResourceManager.Inst.LoadTexture(fn, delegate(Texture tcb)
        {
            Rect rect = new Rect(0f, 0f, tcb.width, tcb.height);
            // The cast throws InvalidCastException if the loaded texture is not a Texture2D. The
            // pivot (0.5, 0.5) centres the sprite.
            Texture2D arg = (Texture2D)tcb;
            cb(Sprite.Create(arg, rect, new Vector2(0.5f, 0.5f)));
        });
    }
}
