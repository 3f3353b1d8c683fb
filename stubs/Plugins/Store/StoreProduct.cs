// Stand-in for the in-app-purchase plugin's product record (StoreProduct): the store's id and display price.
public class StoreProduct
{
    public string ProductIdentifier;
    public string Price;
}
