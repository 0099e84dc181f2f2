/*
 * Carries a whole request as a single string in RequestObject.
 */
namespace zalraLin.Models
{
    public class EncryptedObject
    {
        public string RequestObject { get; set; }
    }
}
