/*
 * One place of the company as the web API returns it. DistanceFrom is not part of that reply: the
 * Places screen fills it in, in miles, from the user's stored position.
 */
namespace zalraLin.Models
{
    public class Location
    {
        public string XID { get; set; }
        public string LocationName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string BrandLogoPath { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double DistanceFrom { get; set; }
    }
}
