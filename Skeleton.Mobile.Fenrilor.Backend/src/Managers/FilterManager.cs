/*
 * Reads filter groups from the loaded data and finds single filter items within them. GetFilters
 * gives the containers of one group type, and the two item lookups scan those containers for one
 * of the requested container type and runtime class, matching items by display name or by id.
 */
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
	public class FilterManager : AbsManager
	{
		public async Task<List<IFilterContainer>> GetFilters(FilterGroupType filterGroupType)
		{
			try
			{
				var data = await DataManager.GetData();

				var filterGroup = data.Filters.FirstOrDefault(f => f.Type == filterGroupType);

				// A missing group gives an empty list rather than null, as an exception does
				// below.
				return filterGroup?.Items.ToList<IFilterContainer>() ?? new List<IFilterContainer>();
			}
			catch (Exception ex)
			{
				await this.HandleException(ex, true);
				return new List<IFilterContainer>();
			}
		}

		public async Task<StringFilterItem> GetStringFilterItem(FilterGroupType groupType, FilterContainerType containerType, string value)
		{
			var filters = await this.GetFilters(groupType);

			if (filters != null && filters.Count > 0)
			{
				foreach (var filter in filters)
				{
					// Both the runtime class and the container type must match; containers are
					// searched in order and the first hit wins, so a later container holding the
					// same value is never reached.
					if (filter is StringFilterContainer && filter.Type == containerType)
					{
						// Matching uses string equality, so it is exact and case-sensitive.
						var item = (filter as StringFilterContainer).Items.FirstOrDefault(a => a.DisplayName == value);
						if (item != null)
						{
							return item;
						}
					}
				}
			}

			return null;
		}

		public async Task<IntFilterItem> GetIntFilterItem(FilterGroupType groupType, FilterContainerType containerType, int value)
		{
			var filters = await this.GetFilters(groupType);

			if (filters != null && filters.Count > 0)
			{
				foreach (var filter in filters)
				{
					if (filter is IntFilterContainer && filter.Type == containerType)
					{
						var item = (filter as IntFilterContainer).Items.FirstOrDefault(a => a.Id == value);
						if (item != null)
						{
							return item;
						}
					}
				}
			}

			return null;
		}
	}
}
