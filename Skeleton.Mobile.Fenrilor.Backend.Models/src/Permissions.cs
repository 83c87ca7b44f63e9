using System.Collections.Generic;

namespace Skeleton.Mobile.Fenrilor.Backend.Models
{
    public class Permissions
    {
        public bool? Travels { get; set; }
        public bool? Transfers { get; set; }
        /// <summary>
        /// Screenings the user may not remove from the programme.
        /// </summary>
        public List<AccountScreening> AccountNonRemovableItems { get; set; }
    }
}
