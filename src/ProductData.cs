/*
 * Derives three lookup keys from a product ID by prefixing it. For ID "42", NameKey becomes
 * "ProductName.42".
 */
using UnityEngine;

public class ProductData
{
    public string ProductID;
    public string NameKey;
    public string ResourcePath;
    public string ItemNumber;

    public ProductData(string id_value)
    {
        ProductID = id_value;
        NameKey = "ProductName." + id_value;
        ResourcePath = "ProductImage." + id_value;
        ItemNumber = "ProductItemNumber." + id_value;
    }
}
