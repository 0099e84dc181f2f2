/*
 * A promotion: its id, the location it belongs to, its title and its description.
 */
namespace zalraLin.Models
{
    public class Promotion
    {
        public string XID { get; set; }
        public string LocationXID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
