/*
 * Part of the stand-in for the DRADEREX media server (see StandInServer.cs): reads the stand-in's
 * library file (library.xml beside it) into its in-memory library. Mediums and programs use the
 * attribute names of VMediumBundle.Write and 003's element readers; series are top-level elements that
 * programs name by Guid; art="file" names a picture beside the data file, stored under its MD5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

using Alvotor.Utilities.Extensions;
using EltaTo.Media.Extensions;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;

namespace DRADEREX.Stubs
{
	internal static class LibraryData
	{
		public static void Load(string file, MediaService library)
		{
			var doc = new XmlDocument();
			doc.Load(file);
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			foreach (XmlElement x in doc.DocumentElement.ChildNodes.OfType<XmlElement>())
			{
				if (x.Name == "series")
				{
					var series = new VSeries(x.GetAttribute("title"), x.GetAttribute("display"));
					XmlElement description = x.GetChildElement("description");
					if (description != null)
					{
						series.Description = description.GetText();
						series.DescriptionSource = description.GetAttribute("source");
					}
					Add(library, series, x, folder);
				}
				else if (x.Name == "medium")
				{
					var medium = new VMedium(x.GetAttribute("title"), x.GetAttribute("display"))
					{
						Kind = x.GetAttribute_AsEnum("kind", MediumKind.Unknown),
						RegionIDs = x.GetAttribute("regions"),
						DiscNumber = x.GetAttribute_AsInt("discnumber", 0),
						DiscSide = x.GetAttribute("discside"),
						DiscCount = x.GetAttribute_AsInt("disccount", 0)
					};
					Add(library, medium, x, folder);
					foreach (XmlElement px in Children(x, null, "program"))
					{
						VProgram program = Program(px);
						Add(library, program, px, folder);
						medium.Programs.Add(program.Guid);
					}
				}
			}
			library.Reaggregate();
		}

		static void Add(MediaService library, MediaItemWithArt item, XmlElement x, string folder)
		{
			item.Guid = x.GetAttribute_AsGuid("guid");
			item.Edited = x.GetAttribute_AsDTS("edited", DateTime.MinValue);
			if (x.HasAttribute("art"))
				item.ArtMD5 = library.StoreArt(File.ReadAllBytes(Path.Combine(folder, x.GetAttribute("art"))));
			library.Items.Add(item.Guid, item);
		}

		static VProgram Program(XmlElement x)
		{
			var program = new VProgram
			{
				Created = x.GetAttribute_AsDTS("created", DateTime.MinValue),
				Expires = x.GetAttribute_AsDTS("expires", DateTime.MinValue),
				Visible = x.GetAttribute_AsBool("visible", true),
				TitleSort = x.GetAttribute("title"),
				TitleDisplay = x.GetAttribute("display"),
				TitleCutName = x.GetAttribute("cutname"),
				DiscAspectRatio = x.GetAttribute_AsEnum("discAR", AspectRatio.Unknown),
				VideoAspectRatio = x.GetAttribute_AsEnum("videoAR", AspectRatio.Unknown),
				AudienceRating = x.GetAttribute_AsEnum("rating", AudienceRating.NotRated),
				AudienceRatingUser = x.GetAttribute_AsEnum("userrating", AudienceRating.NotRated),
				ReleaseDate = new ReleaseDate(x.GetAttribute("released")),
				RunningTime = x.GetAttribute_AsInt("runtime", 0),
				Season = x.GetAttribute_AsDouble("season", 0),
				Episode = x.GetAttribute_AsDouble("episode", 0),
				StarRating = x.GetAttribute_AsInt("stars", 0),
				LastPlayedOn = x.GetAttribute_AsDTS("lastplayed", DateTime.MinValue),
				Studio = x.GetAttribute("studio"),
				ThreeD = x.GetAttribute_AsBool("threeD", false),
				Bonus = x.GetAttribute_AsBool("bonus", false),
				ZoomMode = x.GetAttribute_AsEnum("zoommode", ZoomMode.BestFit),
				ZoomLevel = x.GetAttribute_AsInt("zoomlevel", 100),
				Series = x.HasAttribute("series") ? x.GetAttribute_AsGuid("series") : Guid.Empty,
				Plot = Text(x, "plot"),
				PlotSummary = Text(x, "summary"),
				Review = Text(x, "review")
			};
			XmlElement summary = x.GetChildElement("summary");
			if (summary != null)
				program.PlotSummarySource = summary.GetAttribute("source");
			XmlElement bookmarks = x.GetChildElement("bookmarks");
			XmlElement start = bookmarks == null ? null : bookmarks.GetChildElement("start");
			if (start != null)
				program.Bookmarks.Start = start.GetElement_AsVideoBookmark("start");
			foreach (XmlElement b in Children(x, "bookmarks", "bookmark"))
				program.Bookmarks.Add(b.GetElement_AsVideoBookmark());
			foreach (XmlElement c in Children(x, "categories", "category"))
				program.Categories.Add(c.GetElement_AsCategoryInSomething());
			foreach (XmlElement g in Children(x, "genres", "genre"))
				program.Genres.Add(g.GetElement_AsGenreInSomething());
			foreach (XmlElement p in Children(x, "participants", "participant"))
				program.Participants.Add(p.GetElement_AsParticipantInSomething());
			program.CategoriesRectify();
			program.GenresRectify();
			program.ParticipantsRectify();
			return program;
		}

		static string Text(XmlElement x, string name)
		{
			XmlElement child = x.GetChildElement(name);
			return child == null ? "" : child.GetText();
		}

		/// <summary>The item elements directly inside x's list element (inside x itself when list is null).</summary>
		static IEnumerable<XmlElement> Children(XmlElement x, string list, string item)
		{
			XmlElement parent = list == null ? x : x.GetChildElement(list);
			return parent == null ? Enumerable.Empty<XmlElement>() : parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name == item);
		}
	}
}
