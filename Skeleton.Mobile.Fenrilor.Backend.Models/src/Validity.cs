/*
 * A start and an end time; Badge keeps a list of these.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Validity
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
