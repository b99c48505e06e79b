/*
 * Serves a fixed in-memory list of three products over Web API: all of them, one by id, or those
 * in a given category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Http;

namespace GarveLor.api
{
    public class ProductsController : ApiController
    {
        public class Product
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public string Category { get; set; }
        }

        /// <summary>
        /// This is an instance field, so the array is rebuilt for each controller instance, and any
        /// change to it is lost after the request.
        /// </summary>
        Product[] products = new Product[]
        {
            new Product { Id = 1, Name = "Tomato Soup", Category = "Groceries", Price = 1 },
            new Product { Id = 2, Name = "Yo-yo", Category = "Toys", Price = 3.75M },
            new Product { Id = 3, Name = "Hammer", Category = "Hardware", Price = 16.99M }
        };

        public IEnumerable<Product> GetAllProducts()
        {
            return products;
        }
        public Product GetProductById(int id)
        {
            // FirstOrDefault gives null when no id matches, and the next check turns that into a
            // 404 response instead of an empty 200.
            var product = products.FirstOrDefault((p) => p.Id == id);
            if (product == null)
            {
                throw new HttpResponseException(HttpStatusCode.NotFound);
            }
            return product;
        }
        public IEnumerable<Product> GetProductsByCategory(string category)
        {
            // Matching ignores case, so "toys" finds the Yo-yo. An unknown or null category yields
            // an empty sequence, which is evaluated lazily when it is serialized.
            return products.Where(
                (p) => string.Equals(p.Category, category,
                    StringComparison.OrdinalIgnoreCase));
        }
    }
}
