/*
 * Subscribes to raw logger read-outs on construction and keeps the decoded result in
 * LatestLoggerData; subclasses decide how a read-out is requested and how the logger is reset. For
 * each raw event, the frames are decoded against the current device's definition and merged with
 * the held data when both come from the same logger. The result is then stored and published, so
 * handlers see LatestLoggerData already updated. Field sizes come from a fixed table, so a record
 * format with a type outside it makes decoding throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AquaMaster.Core.AmDevice.Definition;
using AquaMaster.Core.AmDevice.Definition.AquaMaster;
using AquaMaster.Core.Communication.DOAP;
using AquaMaster.Core.Events.Logic;
using AquaMaster.Core.Extensions;
using AquaMaster.Core.Logger;
using AquaMaster.Core.Services.CurrentDevice;
using MvvmCross.Plugins.Messenger;

namespace AquaMaster.Core.Services.LoggerService
{
    /// <summary>
    /// Turns the logger frames of a read-out (LoggerRawDataRecievedEvent) into LoggerData and
    /// publishes it as LoggerDataReceivedEvent. A logger frame holds the number of records in its
    /// first byte, then the records, each laid out as the logger's record format in the current
    /// device's definition; the DATE_TIME field is the record time. A read-out of the logger
    /// already held is merged with it, so data can be appended before or after.
    /// How a read-out is started is left to the app.
    /// </summary>
    public abstract class AbstractLoggerService : ILoggerService
    {
        /// <summary>
        /// Key under which TranslatedTitles holds the translated title of the time column.
        /// </summary>
        public const string TimestampTitle = "Timestamp";

        /// <summary>
        /// Byte size of each field type, keyed by the enum name as it appears in
        /// RecordField.DataType. DATE_TIME takes 4 bytes, holding seconds since Epoch.
        /// </summary>
        private static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>
        {
            { valueDataType.Bool.ToString(), 1 },
            { valueDataType.Byte.ToString(), 1 },
            { valueDataType.Int8.ToString(), 1 },
            { valueDataType.Word.ToString(), 2 },
            { valueDataType.Int16.ToString(), 2 },
            { valueDataType.Dword.ToString(), 4 },
            { valueDataType.Int32.ToString(), 4 },
            { valueDataType.Float.ToString(), 4 },
            { valueDataType.Double.ToString(), 8 },
            { valueDataType.DATE_TIME.ToString(), 4 }
        };

        /// <summary>
        /// Record times are whole seconds after this UTC moment.
        /// </summary>
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly IMvxMessenger _messenger;
        private readonly ICurrentDevice _currentDevice;
        /// <summary>
        /// Kept in a field because the MvvmCross messenger holds subscriptions weakly by default
        /// and drops them once the token is collected.
        /// </summary>
        private readonly MvxSubscriptionToken _rawDataToken;

        protected AbstractLoggerService(IMvxMessenger messenger, ICurrentDevice currentDevice)
        {
            _messenger = messenger;
            _currentDevice = currentDevice;
            _rawDataToken = _messenger.Subscribe<LoggerRawDataRecievedEvent>(RawDataReceived);
        }

        public LoggerData LatestLoggerData { get; protected set; }

        public void ClearLoggerData()
        {
            LatestLoggerData = null;
        }

        public abstract void RequestLoggerReadOut();

        public abstract void ResetLogger();

        /// <summary>
        /// Bytes of one record of the format.
        /// </summary>
        public static int CalculateSize(IEnumerable<RecordField> records)
        {
            // Example: DATE_TIME, Float and Int16 give 4 + 4 + 2 = 10 bytes.
            return records.Sum(r => SizeOf(r.DataType));
        }

        private static int SizeOf(string dataType)
        {
            int size;
            // A null or unknown type throws NotSupportedException, which ends the whole decode.
            if (dataType == null || !Sizes.TryGetValue(dataType, out size))
                throw new NotSupportedException($"Logger field type {dataType} is not supported.");
            return size;
        }

        private void RawDataReceived(LoggerRawDataRecievedEvent evt)
        {
            // Null frames count as none; if the logger is found, the read-out then yields series
            // with no records.
            var data = Decode(evt.Frames ?? new List<DoapFrame>(), evt.Request);
            // Null when there is no current device or no matching logger; nothing is stored or
            // published then.
            if (data == null)
                return;

            // A read-out of a different logger replaces the held data instead of being merged with
            // it.
            if (LatestLoggerData != null && SameLogger(LatestLoggerData.Request, data.Request))
                data = Merge(LatestLoggerData, data);

            LatestLoggerData = data;
            _messenger.Publish(new LoggerDataReceivedEvent(this, data));
        }

        private LoggerData Decode(List<DoapFrame> frames, LoggerRetrivalRequest request)
        {
            var option = request?.Request;
            // Matches the request's service id and data object id against each logger's retrieval
            // indexes. A null request matches nothing: the lifted comparison is false before
            // option.LoggerRequest is read.
            var logger = _currentDevice.AmDevice?.DeviceDef?.ApplicationLoggerFunctionalities
                .Select(f => f.Logger)
                .FirstOrDefault(l => l.Retrival.SubsysIndex == option?.ServiceId && l.Retrival.DataObjectIndex == option.LoggerRequest);
            if (logger == null)
                return null;

            var fields = logger.RecordFormat.Records;
            var recordSize = CalculateSize(fields);
            // Each non-time field becomes a series, in record-format order; this order is what
            // pairs values[s] with series[s] below.
            var valueFields = fields.Where(f => f.DataType != valueDataType.DATE_TIME.ToString()).ToList();

            var series = valueFields.Select(f =>
            {
                var units = f.Units?.Translate();
                // UnitsDictionary maps the raw unit id, or an empty string when there is none, to
                // its translated text.
                return new Series(0)
                {
                    Name = f.Name.Translate(),
                    Units = units,
                    UnitsDictionary = new Dictionary<string, string> { { f.Units ?? string.Empty, units } }
                };
            }).ToList();

            foreach (var frame in frames.Where(f => f.Data != null && f.Data.Length > 0))
            {
                // The count is one unsigned byte, so a frame holds at most 255 records.
                var count = frame.Data[0];
                // Only records lying wholly inside the frame are read. Example: with recordSize
                // 10, a 26-byte frame and count 3, records start at 1 and 11; a third would end at
                // 31, which is past 26.
                for (var i = 0; i < count && 1 + (i + 1) * recordSize <= frame.Data.Length; i++)
                {
                    var position = 1 + i * recordSize;
                    // A format without a DATE_TIME field leaves every record at DateTime.MinValue.
                    var time = DateTime.MinValue;
                    var values = new List<object>();
                    foreach (var field in fields)
                    {
                        if (field.DataType == valueDataType.DATE_TIME.ToString())
                            time = Epoch.AddSeconds(BitConverter.ToUInt32(frame.Data, position));
                        else
                            values.Add(ReadValue(frame.Data, position, field.DataType));
                        // Advances past every field, the time field included, so the next field
                        // starts right after it.
                        position += SizeOf(field.DataType);
                    }

                    for (var s = 0; s < series.Count; s++)
                        series[s].Records.Add(new Record { Time = time, Value = values[s], Units = series[s].Units });
                }
            }

            // Only the time column's title is filled here; each series carries its own translated
            // name.
            return new LoggerData
            {
                Request = request,
                Series = series,
                TranslatedTitles = new Dictionary<string, string> { { TimestampTitle, "Label.Timestamp".Translate() } }
            };
        }

        /// <summary>
        /// A float field stays float, a double stays double, whole numbers become float.
        /// </summary>
        private static object ReadValue(byte[] data, int position, string dataType)
        {
            if (dataType == valueDataType.Float.ToString())
                return BitConverter.ToSingle(data, position);
            if (dataType == valueDataType.Double.ToString())
                return BitConverter.ToDouble(data, position);
            // The byte is read as signed, so 0xFF gives -1.
            if (dataType == valueDataType.Int8.ToString())
                return (float)(sbyte)data[position];
            if (dataType == valueDataType.Word.ToString())
                return (float)BitConverter.ToUInt16(data, position);
            if (dataType == valueDataType.Int16.ToString())
                return (float)BitConverter.ToInt16(data, position);
            // Whole numbers above 2^24 lose precision in float; for example, 16777217 becomes
            // 16777216.
            if (dataType == valueDataType.Dword.ToString())
                return (float)BitConverter.ToUInt32(data, position);
            if (dataType == valueDataType.Int32.ToString())
                return (float)BitConverter.ToInt32(data, position);
            // Bool, Byte and any other sized type land here as the unsigned byte value, 0 to 255.
            return (float)data[position];
        }

        private static bool SameLogger(LoggerRetrivalRequest a, LoggerRetrivalRequest b)
        {
            // Same logger means the same service id and data object id; time range and interval
            // are not compared.
            return a?.Request != null && b?.Request != null
                   && a.Request.ServiceId == b.Request.ServiceId && a.Request.LoggerRequest == b.Request.LoggerRequest;
        }

        /// <summary>
        /// The records of both, ordered by time; a time held by both keeps the newer record.
        /// </summary>
        private static LoggerData Merge(LoggerData held, LoggerData received)
        {
            // Series are paired by position. Held series beyond the received count are dropped,
            // and received ones beyond the held count keep only their own records.
            for (var s = 0; s < received.Series.Count && s < held.Series.Count; s++)
            {
                // Example: held 10:00 and 10:01 with received 10:01 and 10:02 gives 10:00 from the
                // held data, then 10:01 and 10:02 from the received data.
                var newTimes = new HashSet<DateTime>(received.Series[s].Records.Select(r => r.Time));
                var records = held.Series[s].Records.Where(r => !newTimes.Contains(r.Time))
                    .Concat(received.Series[s].Records)
                    .OrderBy(r => r.Time)
                    .ToList();
                received.Series[s].Records = records;
            }

            // The received object carries the merged records but its own request, so the held
            // request's range is replaced.
            return received;
        }
    }
}
