/*
 * Holds a public key and card details passed to Create and exposes each one through a getter.
 * Create returns whatever the token field holds at that moment.
 */
using UnityEngine;

public class PWOneTimeToken
{
    private string publicKey;
    private string cardNumber;
    private string expMonth;
    private string expYear;
    private string cvv;

    private string token;

    public PWOneTimeToken() { }

    public string Create(string publicKey, string cardNumber, string expMonth, string expYear, string cvv)
    {
        this.publicKey = publicKey;
        this.cardNumber = cardNumber;
        this.expMonth = expMonth;
        this.expYear = expYear;
        this.cvv = cvv;

        return token;
    }

    public string GetPublicKey()
    {
        return publicKey;
    }

    public string GetCardNumber()
    {
        return cardNumber;
    }
    public string GetExpMonth()
    {
        return expMonth;
    }

    public string getExpYear()
    {
        return expYear;
    }

    public string getCVV()
    {
        return cvv;
    }

    /// <summary>
    /// The only writer of token, so getToken and Create both return the value last stored here.
    /// </summary>
    void setToken(string token)
    {
      this.token = token;
    }
    
    public string getToken()
    {
        return token;
    }


}
