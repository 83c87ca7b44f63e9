/*
 * Abstract view model that exposes a venue's fields for display and builds a multi-line postal
 * address from the venue's address parts. Every property reads the wrapped model on each access,
 * so changes to the model show up on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels.Abstract;

public abstract class VenueViewModel : CancellationViewModel
{
	/// <summary>
	/// Protected so that subclasses can read further venue data. It is assumed non-null, because
	/// every property dereferences it.
	/// </summary>
	protected Venue model;

	protected VenueViewModel(Venue model)
	{
		this.model = model;
	}

	public int Id => model.Id;

	public Framework.Device.Location.Gps VenueLocation => model.Location;

	public string Name => model.DisplayName;

	public string Floor => model.Floor;

	public string Capacity => model.Capacity;

	/// <summary>
	/// Builds up to three rows: street and number, postcode and city, and country. Empty rows are
	/// dropped and the rest are joined with Environment.NewLine. For example, street "A", number
	/// "5", no postcode, city "C" and no country give "A 5", a newline, then "C". A null Address
	/// gives an empty string.
	/// </summary>
	public string Address
	{
		get
		{
			List<string> addressRows = new List<string>(); // street + number / postcode + city / country

			if (model.Address != null)
			{
				string streetRow = string.Empty;
				if (!string.IsNullOrEmpty(model.Address.Street))
				{
					streetRow += model.Address.Street;
					// The number is added only after a street, so a number with no street produces
					// an empty row.
					if (!string.IsNullOrEmpty(model.Address.StreetNumber))
					{
						streetRow += " ";
						streetRow += model.Address.StreetNumber;
					}
				}
				addressRows.Add(streetRow);

				string cityRow = string.Empty;
				if (!string.IsNullOrEmpty(model.Address.Postcode))
				{
					cityRow += model.Address.Postcode;
					if (!string.IsNullOrEmpty(model.Address.City))
					{
						cityRow += " ";
						cityRow += model.Address.City;
					}
				}
				else if (!string.IsNullOrEmpty(model.Address.City))
				{
					cityRow += model.Address.City;
				}
				addressRows.Add(cityRow);

				string countryRow = string.Empty;
				if (!string.IsNullOrEmpty(model.Address.Country))
				{
					countryRow += model.Address.Country;
				}
				addressRows.Add(countryRow);
			}

			return string.Join(Environment.NewLine, addressRows.Where(x => !string.IsNullOrEmpty(x)));
		}
	}

	public string Note => model.Note;
}
