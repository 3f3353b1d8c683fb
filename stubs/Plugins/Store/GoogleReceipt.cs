// Stand-in for the Google Play billing receipt reader (GoogleReceipt): the product id of a purchase's JSON.
using System.Text.Json;

public class GoogleReceipt
{
    public string productId;

    public static GoogleReceipt readFromJSON(string json)
    {
        GoogleReceipt r = new GoogleReceipt();
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            JsonElement e;
            if (doc.RootElement.TryGetProperty("productId", out e))
                r.productId = e.GetString();
        }
        return r;
    }
}
