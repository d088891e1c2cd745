// Stand-in for the in-app billing SDK: lists the products of a small catalog (none when env BILLING_OFFLINE=1) and refuses every purchase unless a test sets Paid.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

public static class Billing
{
    public class Product
    {
        public string Id;
        public string Price;
    }

    // Only test code sets this.
    public static bool Paid;

    private static readonly Product[] Catalog =
    {
        new Product {Id = "remove_ads", Price = "$1.99"},
        new Product {Id = "theme_autumn", Price = "$0.99"},
        new Product {Id = "theme_black", Price = "$0.99"},
        new Product {Id = "theme_garrage", Price = "$0.99"},
        new Product {Id = "theme_ice", Price = "$0.99"},
        new Product {Id = "theme_purple", Price = "$0.99"},
        new Product {Id = "theme_summer", Price = "$0.99"},
        new Product {Id = "theme_autumn_b", Price = "$1.99"},
        new Product {Id = "theme_black_b", Price = "$1.99"},
        new Product {Id = "theme_garrage_b", Price = "$1.99"},
        new Product {Id = "theme_ice_b", Price = "$1.99"},
        new Product {Id = "theme_purple_b", Price = "$1.99"},
        new Product {Id = "theme_summer_b", Price = "$1.99"}
    };

    public static List<Product> GetProducts()
    {
        if (Environment.GetEnvironmentVariable("BILLING_OFFLINE") == "1")
        {
            return new List<Product>();
        }
        return new List<Product>(Catalog);
    }

    // Answers on the next frame, as a store's purchase dialog does.
    public static void Purchase(string productId, Action<bool> callback)
    {
        Debug.Log("Billing: purchase " + productId + (Paid ? " paid" : " refused"));
        SynchronizationContext.Current.Post(state => callback(Paid), null);
    }
}
