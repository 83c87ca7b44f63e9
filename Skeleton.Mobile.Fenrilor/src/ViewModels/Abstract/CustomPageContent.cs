/*
 * Plain data holder for an HTML string, a base URL and a Regex, with no logic of its own.
 */
using System.Text.RegularExpressions;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels.Abstract;

public class CustomPageContent
{
	public string Html { get; set; }

	public string BaseUrl { get; set; }

	public Regex SkipUrlsRegex { get; set; }
}
