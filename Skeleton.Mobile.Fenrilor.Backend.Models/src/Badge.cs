/*
 * A badge of the signed-in user: barcode, stage and type as text, and the time ranges in which it
 * is valid.
 */
using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Badge
    {
        public int Id { get; set; }
        public string Barcode { get; set; }
        public string Stage { get; set; }
        public string Type { get; set; }
        public List<Validity> Validities { get; set; }
    }
}
