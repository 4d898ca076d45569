/*
 * Indexes site drive-time district records by drive-time segment into one list of district ids per
 * segment. GetDistrictIds then returns these prebuilt lists. GetDistrictNames goes back to the raw
 * records on each call instead. ToXml is independent of the stored data and serialises any id list
 * into a small XML fragment.
 */
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class DriveTimeDistrictsDTO
    {
        /// <summary>
        /// If districts is null, every segment list stays null. A segment with no records also
        /// keeps its list null, not empty.
        /// </summary>
        public DriveTimeDistrictsDTO(ICollection<SiteDriveTimeDistrict> districts)
        {
            Districts = districts;
            if (districts != null)
            {
                // Grouping keeps each segment's district ids in record order, and duplicate ids
                // are kept.
                var segmentDictionary = districts.GroupBy(record => record.SegmentMinuteId).ToDictionary(record => record.Key, record => record.Select(x => x.DistrictId).ToList());

                // districtIds is reused as the out target of each lookup. A property is assigned
                // only when its segment key is found.
                List<int> districtIds;
                if (segmentDictionary.TryGetValue((int)DriveTimeSegmentIdsEnum.Segment15, out districtIds))
                {
                    Segment15 = districtIds;
                }

                if (segmentDictionary.TryGetValue((int)DriveTimeSegmentIdsEnum.Segment30, out districtIds))
                {
                    Segment30 = districtIds;
                }

                if (segmentDictionary.TryGetValue((int)DriveTimeSegmentIdsEnum.Segment45, out districtIds))
                {
                    Segment45 = districtIds;
                }

                if (segmentDictionary.TryGetValue((int)DriveTimeSegmentIdsEnum.Segment60, out districtIds))
                {
                    Segment60 = districtIds;
                }
            }
        }

        public ICollection<SiteDriveTimeDistrict> Districts { get; private set; }

        public List<int> Segment15 { get; private set; }
        public List<int> Segment30 { get; private set; }
        public List<int> Segment45 { get; private set; }
        public List<int> Segment60 { get; private set; }

        /// <summary>
        /// Writes a single ids element with one id child per value, with no declaration or
        /// indentation. For example, [1, 2] gives
        /// "&lt;ids&gt;&lt;id&gt;1&lt;/id&gt;&lt;id&gt;2&lt;/id&gt;&lt;/ids&gt;", and null or an
        /// empty list gives "&lt;ids /&gt;".
        /// </summary>
        public string ToXml(List<int> ids)
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings() { Indent = false, OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("ids");

                    if (ids != null)
                    {
                        foreach (var id in ids)
                        {
                            writer.WriteElementString("id", id.ToString());
                        }
                    }

                    writer.WriteEndElement();
                }

                // The StringWriter is read only after the XmlWriter's using block ends, because
                // disposing the writer flushes its buffered output into the StringWriter.
                return sw.ToString();
            }
        }

        /// <summary>
        /// Null, any other segment value, or a segment that had no records all return null.
        /// </summary>
        public List<int> GetDistrictIds(DriveTimeSegmentIdsEnum? segment)
        {
            switch (segment)
            {
                case DriveTimeSegmentIdsEnum.Segment15:
                    return Segment15;
                case DriveTimeSegmentIdsEnum.Segment30:
                    return Segment30;
                case DriveTimeSegmentIdsEnum.Segment45:
                    return Segment45;
                case DriveTimeSegmentIdsEnum.Segment60:
                    return Segment60;
            }
            return null;
        }

        /// <summary>
        /// Filters the raw records on each call. A null Districts gives an empty list. Each
        /// matching record's PostalDistrict is dereferenced, so it must be populated.
        /// </summary>
        public List<string> GetDistrictNames(DriveTimeSegmentIdsEnum segment)
        {
            return Districts?.Where(record => record.SegmentMinuteId == (int)segment).Select(record => record.PostalDistrict.District).ToList() ?? new List<string>();
        }
    }
}
