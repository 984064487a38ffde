/*
 * A plain pair of an integer id and its text value.
 */
namespace RentaRa.Model.VM
{
    public class IdValueVM
    {
        public int Id { get; set; }
        public string Value { get; set; }
    }
}
