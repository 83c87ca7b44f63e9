/*
 * A meeting of the user; End is nullable and Atendees is plain text.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Meeting
    {
        public int Id { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
        public string Location { get; set; }
        public string Atendees { get; set; }
    }
}
