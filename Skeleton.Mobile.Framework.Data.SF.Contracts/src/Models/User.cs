/*
 * A user's login details, passed to and returned by IUserWebRepository.LoginDetail, with a
 * nullable logout time and a list of string-keyed roles.
 */
using Skeleton.Mobile.Framework.Data.Models;
using System;
using System.Collections.Generic;

namespace Skeleton.Mobile.Framework.Data.SF.Contracts.Models
{
	public class User
	{
		public Guid IdLogin { get; set; }
		public int ID { get; set; }
		public string Username { get; set; }
		public string UserDisplayName { get; set; }
		public string Email { get; set; }
		public DateTime Date { get; set; }
		public DateTime? DateLogout { get; set; }
		public List<IDItem<string>> Roles { get; set; }
    }
}
