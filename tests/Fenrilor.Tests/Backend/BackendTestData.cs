/*
 * ScheduleXml is a small festival in the schedule format DataManager reads. LoadSchedule
 * initialises the database, writes that XML as the internal file named after the current language,
 * then forces DataManager to reload. Tests call LoadSchedule first and then read films, screenings
 * and events through the managers, so the ids they use come from this XML.
 */
using System.Text;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Framework.Device;

namespace Fenrilor.Tests.Backend
{
    /// <summary>
    /// A small festival schedule put where DataManager reads it, and the database the app ships.
    /// </summary>
    public static class BackendTestData
    {
        /// <summary>
        /// Ids the tests rely on: film 10 (screening 100 at venue 1) lies in sections 2 and 1 and
        /// in package 20. Film 11 has screenings 110 and 111 at venue 2. Package 20 has screening
        /// 200 at venue 2. Public event 30 is the only event. Venue 2 has no location.
        /// </summary>
        public const string ScheduleXml = @"<Schedule>
  <Configuration>
    <FestivalName>Test Festival</FestivalName>
    <PublicUpdateTimeoutMinutes>60</PublicUpdateTimeoutMinutes>
    <HomepageId>1</HomepageId>
    <SectionColors><SectionItem><SectionId>1</SectionId><HexColor>#FF0000</HexColor></SectionItem></SectionColors>
    <CategoryColors><CategoryItem><CategoryName>Talk</CategoryName><HexColor>#00FF00</HexColor></CategoryItem></CategoryColors>
    <SelectedFilters><SelectedFilter><GroupType>Filmy</GroupType><FilterTypes><FilterContainerType>Sekce</FilterContainerType></FilterTypes></SelectedFilter></SelectedFilters>
  </Configuration>
  <Sections>
    <Section><Id>1</Id><DisplayName>Competition</DisplayName></Section>
    <Section><Id>2</Id><DisplayName>Archive</DisplayName></Section>
  </Sections>
  <Categories><Category><DisplayName>Talk</DisplayName></Category></Categories>
  <Venues>
    <Venue><Id>1</Id><DisplayName>Main Hall</DisplayName><Location><Latitude>50.08</Latitude><Longitude>14.42</Longitude></Location></Venue>
    <Venue><Id>2</Id><DisplayName>Small Hall</DisplayName></Venue>
  </Venues>
  <Films>
    <Film>
      <SystemId>10</SystemId><MainTitle>First Film</MainTitle>
      <SectionIds><int>2</int><int>1</int></SectionIds>
      <Genres><string>Drama</string></Genres>
      <Screenings>
        <Screening><Id>100</Id><Start>2030-10-28T20:00:00</Start><DurationMinutes>90</DurationMinutes><VenueId>1</VenueId></Screening>
      </Screenings>
    </Film>
    <Film>
      <SystemId>11</SystemId><MainTitle>Second Film</MainTitle>
      <SectionIds><int>1</int></SectionIds>
      <Genres><string>Drama</string><string>Comedy</string></Genres>
      <Screenings>
        <Screening><Id>110</Id><Start>2030-10-29T18:00:00</Start><DurationMinutes>100</DurationMinutes><VenueId>2</VenueId></Screening>
        <Screening><Id>111</Id><Start>2030-10-30T18:00:00</Start><DurationMinutes>100</DurationMinutes><VenueId>2</VenueId></Screening>
      </Screenings>
    </Film>
  </Films>
  <FilmPackages>
    <FilmPackage>
      <SystemId>20</SystemId><MainTitle>Shorts</MainTitle>
      <SectionIds><int>1</int></SectionIds>
      <FilmIds><int>10</int></FilmIds>
      <Screenings>
        <Screening><Id>200</Id><Start>2030-10-29T10:00:00</Start><DurationMinutes>120</DurationMinutes><VenueId>2</VenueId></Screening>
      </Screenings>
    </FilmPackage>
  </FilmPackages>
  <PublicEvents>
    <PublicEvent><Id>30</Id><SystemId>30</SystemId><MainTitle>Panel</MainTitle><Start>2030-10-28T10:00:00</Start><End>2030-10-28T11:00:00</End>
      <DurationMinutes>60</DurationMinutes><Categories><string>Talk</string></Categories><VenueId>1</VenueId></PublicEvent>
  </PublicEvents>
  <Filters/>
  <MenuItems/>
  <Ticketings><EventiveTicketingType><ID>1</ID><Url>https://example.test/buy</Url></EventiveTicketingType></Ticketings>
</Schedule>";

        /// <summary>
        /// Writes the schedule (the test festival, or the one given) as the file of the current language and makes the
        /// next read load it.
        /// </summary>
        public static async Task LoadSchedule(string scheduleXml = ScheduleXml)
        {
            Device device = TestHost.Device;
            await Database.InitializeDatabase();
            // The file name carries the language code that SettingsManager returns, so the
            // schedule is written for the language the app reads.
            string fileName = "Fenrilor_serialized_" + SettingsManager.Instance.LoadLanguage().Code + ".xml";
            var file = device.GetInternalFileManager(fileName);
            // A file left by an earlier load is deleted first, so the new XML replaces it.
            if (file.Exists())
            {
                await file.Delete();
            }
            await file.CreateAndWriteBytes(Encoding.UTF8.GetBytes(scheduleXml));
            // Awaiting the refresh means that managers used afterwards see this schedule.
            await DataManager.ForceScheduleDataRefresh();
        }
    }
}
