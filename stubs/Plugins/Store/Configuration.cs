// Stand-in for the in-app-purchase plugin's settings (Configuration): the product ids the store is asked about.
public static class Configuration
{
    public static string[] ProductIdentifiers;
}
