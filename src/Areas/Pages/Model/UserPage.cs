/*
 * A customer page whose slug is not stored but rebuilt from its title by UpdateSlug.
 */
using CustomerShop.Domain.Repositories;
using System;

namespace CustomerShop.Domain.Areas.Pages.Model
{
    public class UserPage
    {
        private string slug;

        public int Id { get; set; }

        public string Title { get; set; }

        public string Body { get; set; }

        public int SortIndex { get; set; }

        public string GetSlug()
        {
            return slug;
        }

        internal void UpdateSlug(int? number = null)
        {
            // "About Us" gives "about-us", or "about-us-3" when number is 3; a null Title throws.
            slug = Title.ToLowerInvariant().Replace(" ", "-");
            if (number != null)
                slug = slug + "-" + number;
        }
    }
}
