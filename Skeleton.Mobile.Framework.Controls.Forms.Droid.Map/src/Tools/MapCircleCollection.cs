/*
 * Keeps native Google Maps circles in step with a map element's Circles collection. SetElement
 * loads the element's current circles and subscribes to its change events. Until OnMapReady
 * supplies the native map, circles are held as pending CircleOptions and drawn when the map
 * arrives. Each drawn circle is linked to its abstract circle by native id, and removal uses that
 * id to find the native circle.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;

using Skeleton.Mobile.Framework.Controls.Forms.Map;
using Skeleton.Mobile.Framework.Controls.Forms.Map.Models;
using Skeleton.Mobile.Framework.Tools.Collections;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using Color = Xamarin.Forms.Color;

namespace Skeleton.Mobile.Framework.Controls.Forms.Droid.Map.Tools
{
	internal class MapCircleCollection : IDisposable
	{
		/// <summary>
		/// Circles currently drawn on the native map; set to null by Dispose.
		/// </summary>
		private List<Circle>? nativeCircles;
		/// <summary>
		/// Options for circles added before the map was ready; OnMapReady empties it.
		/// </summary>
		private Dictionary<MapCircle, CircleOptions> mapCircleCache;
		private SkeletonMap? element;
		private GoogleMap? nativeMap;
		private Context? context;

		public MapCircleCollection(Context context)
		{
			this.context = context;

			this.nativeCircles = new List<Circle>();
			this.mapCircleCache = new Dictionary<MapCircle, CircleOptions>();
		}

		/// <summary>
		/// The handler is detached first so later collection changes cannot run against a disposed
		/// collection.
		/// </summary>
		public void Dispose()
		{
			if (element != null)
			{
				element.Circles.CollectionChanged -= Circles_CollectionChanged;
				element = null;
			}

			nativeMap = null;
			context = null;

			foreach (var circle in nativeCircles!)
			{
				circle.Dispose();
			}
			nativeCircles = null;
		}

		/// <summary>
		/// The previous element's circles are removed and its handler detached before the new
		/// element's circles are added.
		/// </summary>
		public void SetElement(SkeletonMap element)
		{
			if (this.element != null)
			{
				this.element.Circles.CollectionChanged -= Circles_CollectionChanged;
				RemoveCircles(this.element.Circles.ToArray());
			}

			this.element = element;

			AddCircles(this.element.Circles.ToArray());

			this.element.Circles.CollectionChanged += Circles_CollectionChanged;
		}

		public void OnMapReady(GoogleMap nativeMap)
		{
			this.nativeMap = nativeMap;

			// Pending circles are drawn in dictionary order and the cache is cleared only after
			// all have been drawn.
			foreach (var circleData in mapCircleCache)
			{
				CreateCircle(circleData.Value,
					circleData.Key);
			}

			mapCircleCache.Clear();
		}

		private void Circles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A Reset event carries no item lists, so everything is rebuilt from the element's
			// current contents.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				ResetCircles();
				return;
			}

			// Removals run before additions, so a circle moved or replaced by itself is redrawn,
			// not lost.
			var deletedCircles = e.OldItems?.ConvertToList<MapCircle>()?.ToArray();
			RemoveCircles(deletedCircles);

			var addedCircles = e.NewItems?.ConvertToList<MapCircle>()?.ToArray();
			AddCircles(addedCircles);
		}

		private void ResetCircles()
		{
			foreach (var nativeCircle in nativeCircles!)
			{
				nativeCircle.Remove();
			}

			nativeCircles = new List<Circle>();

			mapCircleCache.Clear();

			AddCircles(element?.Circles?.ToArray());
		}

		private void AddCircles(params MapCircle[]? addedCircles)
		{
			if (addedCircles != null)
			{
				foreach (var mapCircle in addedCircles)
				{
					// A set NativeId means the circle may already be drawn; removing it first
					// keeps it from being drawn twice.
					if (!string.IsNullOrEmpty(mapCircle.NativeId))
					{
						try
						{
							RemoveCircles(mapCircle);
						}
						catch (ArgumentException)
						{
							// If NativeId is set, this abstract circle was created from a native instance and then added to the element collection, which triggers
							// this callback, and should be ignored
						}
					}

					var circle = mapCircle.CreateCircle();

					if (nativeMap != null)
					{
						CreateCircle(circle, mapCircle);
					}
					else
					{
						// Without a map the options are queued; adding the same circle twice
						// before the map is ready throws, because Dictionary.Add rejects duplicate
						// keys.
						mapCircleCache.Add(mapCircle, circle);
					}
				}
			}
		}

		/// <summary>
		/// With a map present, a circle is matched by NativeId and an ArgumentException is thrown
		/// if no match exists, which AddCircles catches; without a map, only the pending entry is
		/// dropped.
		/// </summary>
		private void RemoveCircles(params MapCircle[]? deletedCircles)
		{
			if (deletedCircles != null)
			{
				foreach (var circle in deletedCircles)
				{

					if (nativeMap != null)
					{
						var nativeCircle = nativeCircles!.SingleOrDefault(item => item.Id == circle.NativeId);

						if (nativeCircle != null)
						{
							nativeCircle.Remove();
							nativeCircles.Remove(nativeCircle);
						}
						else
						{
							throw new ArgumentException($"Abstract circle - {circle.NativeId} was not found in native collection");
						}
					}
					else
					{
						if (mapCircleCache.ContainsKey(circle))
						{
							mapCircleCache.Remove(circle);
						}
					}
				}
			}
		}

		private void CreateCircle(CircleOptions circleOptions,
			MapCircle mapCircle)
		{
			var nativeCircle = nativeMap!.AddCircle(circleOptions);
			// The link stores the native id on the abstract circle, which RemoveCircles later uses
			// to find this instance.
			SkeletonMap.ConnectNativeCircleToAbstractCircle(nativeCircle.Id, mapCircle);
			nativeCircles!.Add(nativeCircle);
		}
	}
}
