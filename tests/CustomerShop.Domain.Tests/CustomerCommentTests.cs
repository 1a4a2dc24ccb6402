/*
 * Checks that saving a customer comment replaces any hand-set preview with plain text cut short.
 */
using CustomerShop.Domain.Areas.CRM.Models;
using Xunit;

namespace CustomerShop.Domain.Tests
{
    public class CustomerCommentTests
    {
        [Fact]
        public void OnBeforeSave_builds_a_plain_preview_cut_at_a_word_near_50_characters()
        {
            var comment = new CustomerComment
            {
                Comment = "<p>Kunden vil   have <b>vinterdæk</b> til&nbsp;to biler,\n en Golf og en Passat</p><!-- intern -->",
                CommentPreview = "sat i hånden"
            };

            // Tags, the HTML comment and &nbsp; are removed and runs of spaces and newlines
            // collapse to one space. The text is then cut after "og", exactly 50 characters, and
            // "..." is appended.
            comment.OnBeforeSave();

            Assert.Equal("Kunden vil have vinterdæk til to biler, en Golf og...", comment.CommentPreview);
        }
    }
}
