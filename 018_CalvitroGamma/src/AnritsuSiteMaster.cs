/*
 * Reads stored measurement traces from an Anritsu Site Master over a serial port and hands each
 * one to the base class as a Trace. The constructor takes the model and software version from the
 * instrument's identify reply. GetTraces reads the serial number and builds a queue of TraceInfo
 * entries: either a fixed set of 40 slots or the directory the instrument sends back. The queue is
 * then worked off one entry at a time: each BackgroundWorker run calls GetTraceAsyncron for a
 * single entry, and its completion handler reports the result and starts the next run.
 * GetTraceAsyncron picks a byte layout by model and decodes the reply into markers, limits, scale
 * values and data points.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Text;

namespace Calvitro.Gamma
{
	/// <summary>
	/// Serial protocol handler for one connected Site Master. Its state lives in the fields below,
	/// which GetTraces fills and the worker callbacks then use.
	/// </summary>
	internal class AnritsuSiteMaster : Gerät
	{
		/// <summary>
		/// Model string cut from the identify reply in the constructor. GetTraceAsyncron compares
		/// its upper-case form against model names to choose the reply layout, so a model outside
		/// those lists yields no trace.
		/// </summary>
		public string Gerät
		{
			get { return m_gerät; }
		}

		/// <summary>
		/// Software version text from the identify reply. Each decoded trace also reads its own
		/// version from its reply.
		/// </summary>
		public string SoftwareVersion
		{
			get { return m_softwareVersion; }
		}

		/// <summary>
		/// Model string as parsed in the constructor. It is also passed into every TraceInfo.
		/// </summary>
		private string m_gerät = "";
		private string m_softwareVersion = "";
		/// <summary>
		/// Decimal text of the integer the instrument returns to the 0xDD request. GetTraces sets
		/// it before it builds the queue, so every TraceInfo carries it.
		/// </summary>
		private string m_serialNumber = "";

		/// <summary>
		/// Entries still waiting to be read. GetTraces fills it and worker_RunWorkerCompleted takes
		/// one entry per run, so only one read is in progress on the port at any time.
		/// </summary>
		private readonly Queue<TraceInfo> m_todoList = new Queue<TraceInfo>();
		/// <summary>
		/// Shared parent document. A new Datensatz is built on it for every trace that is started.
		/// </summary>
		private readonly Dokument m_resultDokument = new Dokument();

		/// <summary>
		/// The reply must be at least 9 characters long, or Substring throws. Characters 2 to 8
		/// hold the model and everything from index 9 on holds the version, both trimmed. For
		/// example, if positions 2 to 8 read "S331D  ", the model becomes "S331D".
		/// </summary>
		public AnritsuSiteMaster(string antwort, MySerialPort port)
			: base(port)
		{
			m_gerät = antwort.Substring(2, 7).Trim();
			m_softwareVersion = antwort.Substring(9).Trim();

			// Display name of the device, as held in the base-class field.
			m_name = "Anritsu Site Master " + m_gerät;
		}

		/// <summary>
		/// Starts the read-out and returns after the first worker run has been queued. The results
		/// arrive later through OnTraceLoaded, and the end is signalled by OnTracesLoadFinished.
		/// </summary>
		public override void GetTraces()
		{
			// Both handlers go on the base-class worker. The completion handler is the link that
			// chains one trace read to the next.
			Worker.DoWork += worker_DoWork;
			Worker.RunWorkerCompleted += worker_RunWorkerCompleted;

			byte[] command = {0xDD};
			byte[] bytes = Port.ReadBytes(command);
			// The first four bytes of the reply are read as an int. That number becomes the serial
			// number for every trace of this session.
			m_serialNumber = ByteKonvertierungen.GetInt(bytes, 0).ToString();

			// For the S331A no directory is requested. Forty entries with indexes 0 to 39 are
			// queued, and the S331A branch of GetTraceAsyncron later asks for slot index + 1.
			if (m_gerät.ToUpper() == "S331A")
			{
				for (var index = 0; index < 40; index++)
				{
					// Every queued entry gets the same translated default name. The S331A branch
					// then replaces it with the slot number.
					var info = new TraceInfo(Calvitro.GlobalTranslatorService.Translate("Neue Messung", "", "de"), m_serialNumber, m_gerät, index);
					m_todoList.Enqueue(info);
				}
			}
			else
			{
				command = new byte[] {0x18};
				byte[] infos = Port.ReadBytes(command);
				// The reply starts with a two-byte entry count, followed by that many 41-byte
				// records.
				ushort count = ByteKonvertierungen.GetUShort(infos, 0);

				for (int i = 0; i < count; i++)
				{
					// Record i starts at offset i*41+2. Its first two bytes hold the instrument
					// index, and its last 16 bytes hold the name at offset i*41+27. For example,
					// for i = 1 the index sits at 43 and the name covers 68 to 83. A count of 0
					// leaves the queue empty.
					var info = new TraceInfo(ByteKonvertierungen.GetString(infos, i * 41 + 41 - 16 + 2, 16),
					                         m_serialNumber, m_gerät,
					                         ByteKonvertierungen.GetUShort(infos, i * 41 + 2));
					m_todoList.Enqueue(info);
				}
			}

			// Calling the completion handler by hand with null event args skips the result checks.
			// It then either finishes at once on an empty queue or starts the first worker run.
			worker_RunWorkerCompleted(Worker, null);
		}

		/// <summary>
		/// Runs after each worker run and once from GetTraces. It reports the finished trace if
		/// there is one, then either ends the session or starts the next queued entry on the same
		/// worker.
		/// </summary>
		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			var worker = sender as BackgroundWorker;
			// A result is only passed on when the run was not cancelled, raised no error, returned
			// a Trace and that trace has points. A null result or an error-message string falls
			// through, so that entry is skipped and the chain goes on.
			if (e != null && !e.Cancelled && e.Error == null && e.Result is Trace &&
			    (e.Result as Trace).AnzahlPoints > 0)
			{
				OnTraceLoaded(e.Result as Trace);
			}
			else if (e != null && e.Result is string && e.Result as string == "Abbruch")
			{
				// "Abbruch" comes from worker_DoWork when the device sends an empty reply. The
				// port is disposed and the chain stops at this point, so OnTracesLoadFinished is
				// not called.
				Port.Dispose(true);
				return;
			}

			// Finish only when nothing is left in the queue. This is also reached right away when
			// GetTraces queued nothing.
			if (m_todoList.Count == 0)
			{
				OnTracesLoadFinished();
				return;
			}

			TraceInfo info = m_todoList.Dequeue();
			// Each run gets a new Datensatz on the shared document together with its TraceInfo,
			// packed as one Tuple. worker_DoWork unpacks it in the same order.
			worker.RunWorkerAsync(new Tuple<Datensatz, TraceInfo>(new Datensatz(m_resultDokument), info));
		}

		/// <summary>
		/// Worker thread body. It turns every outcome into e.Result, so the completion handler only
		/// has to look at the result's type: a Trace, the string "Abbruch", or an exception
		/// message.
		/// </summary>
		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				var tuple = e.Argument as Tuple<Datensatz, TraceInfo>;
				Trace trace = GetTraceAsyncron(tuple.Item1, tuple.Item2);
				e.Result = trace;
			}
			catch (EndOfStreamException)
			{
				// GetTraceAsyncron throws EndOfStreamException when a reply is empty. The
				// completion handler matches this exact string to stop the whole session.
				e.Result = "Abbruch";
			}
			catch (Exception ex)
			{
				// Any other failure, such as a bad layout or an unknown measurement type, becomes
				// its message string. The completion handler does not report it and moves on to
				// the next entry.
				e.Result = ex.Message;
			}
		}

		/// <summary>
		/// Requests one stored trace and decodes it, choosing the branch by the upper-case model
		/// string. The branches use fixed byte offsets per model family. It returns null when no
		/// model branch matches, or when a D-series reply carries an unmapped mode byte. The caller
		/// treats both cases as "skip this entry".
		/// </summary>
		private Trace GetTraceAsyncron(Datensatz datensatz, TraceInfo traceInfo)
		{
            Trace trace = null;
			byte[] command, data;
			string datum;
			int marker, points;

		    // Instrument slot number from the directory, or 0 to 39 for the S331A. It is cast to
		    // one byte in each request.
		    var index = traceInfo.Index;

		    // S251B layout. It has 4 markers, 5 configurable limits and no fixed limit, and point
		    // data starts at offset 192.
		    if (Gerät.ToUpper() == "S251B")
		    {
		        trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät};

		        command = new byte[] { 0x11, (byte)index };
		        data = Port.ReadBytes(command);
		        // An empty reply is taken to mean the device is no longer answering. The exception
		        // lets the completion handler stop the session.
		        if (data.Length == 0) { throw new EndOfStreamException("Gerät wurde ausgeschaltet"); }

		        trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
		        trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();
		        // The mode byte at offset 15 is mapped by GetMeasurementMode. Most of the decoding
		        // below branches on this mode, so it has to be set before anything else is read.
		        trace.MeasurementMode = GetMeasurementMode(data[15]);

		        // Ten characters from offset 20 plus eight from offset 30 give an 18-character
		        // string. Characters 0–1 are read as the month, 3–4 as the day, 6–9 as the year,
		        // 10–11 as the hour, 13–14 as the minute and 16–17 as the second.
		        datum = ByteKonvertierungen.GetString(data, 20, 10) + ByteKonvertierungen.GetString(data, 30, 8);
		        try
		        {
		            // A parse failure or an invalid date is swallowed, so Zeit keeps whatever
		            // value the Trace constructor gave it.
		            trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)), int.Parse(datum.Substring(3, 2)),
		                                      int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)), int.Parse(datum.Substring(16, 2)));
		        }
		        catch { }

		        // Bit 6 (value 64) of flag byte 180 selects metric units. It must be read before
		        // the distance values below, which are converted from feet when it is clear.
		        trace.UnitMetric = (data[180] & 64) > 0;

		        // Markers
		        marker = data[178];
		        if (trace.MeasurementMode.IsFrequency)
		        {
		            // In frequency mode the start and end values are divided by 1,000,000. For
		            // example, a raw 1,500,000 becomes 1.5.
		            trace.Start = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
		            trace.End = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
		            trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 64);

		            for (int i = 1; i <= 4; i++)
		            {
		                var position = ByteKonvertierungen.GetUShort(data, 74 + i * 2);

		                var m = new Marker("M" + i, trace, position);
		                // Marker i is on when bit i-1 of the marker byte is set. For example, a
		                // byte of 0x05 switches on M1 and M3.
		                m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
		                trace.Markers.Add(m);
		            }
		        }
		        else
		        {
		            // In distance mode, start and end come from offsets 154 and 158 and are
		            // divided by 100,000. The frequency range still comes from offsets 56 and 60.
		            trace.Start = ByteKonvertierungen.GetUInt(data, 154) / 100000.0;
		            trace.End = ByteKonvertierungen.GetUInt(data, 158) / 100000.0;
		            trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
		            trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
		            trace.MinimumStepSize = 0;
		            // Non-metric distances are multiplied by 0.3048. For example, a raw 1,000,000
		            // becomes 10 and then 3.048.
		            if (!trace.UnitMetric)
		            {
		                trace.Start = trace.Start * 0.3048;      //foot to meter
		                trace.End = trace.End * 0.3048;          //foot to meter
		            }

		            for (int i = 1; i <= 4; i++)
		            {
		                var position = ByteKonvertierungen.GetUShort(data, 160 + i * 2);

		                var m = new Marker("M" + i, trace, position);
		                m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
		                trace.Markers.Add(m);
		            }
		        }

		        // Limits
		        for (int i = 0; i < 5; i++)
		        {
		            // Limit i is a 14-byte block at 84+i*14. It holds a name number, an on flag
		            // that must equal 1, a four-byte start at +2, a two-byte start height at +6, a
		            // four-byte end at +8 and a two-byte end height at +12. For example, for i = 2
		            // the block starts at 112.
		            var limit = new Limit("L" + data[84 + i * 14], trace)
		            {
		                IsOn = data[84 + i * 14 + 1] == 1,
		                StartOhneCheck = (double)ByteKonvertierungen.GetUInt(data, 84 + i * 14 + 2),
		                StartHeight = (double)ByteKonvertierungen.GetUShort(data, 84 + i * 14 + 6),
		                EndOhneCheck = (double)ByteKonvertierungen.GetUInt(data, 84 + i * 14 + 8),
		                EndHeight = (double)ByteKonvertierungen.GetUShort(data, 84 + i * 14 + 12)
		            };
		            // Limit positions use the same divisors as the trace start and end. That is
		            // 1,000,000 in frequency mode, and 100,000 plus the foot conversion in
		            // distance mode.
		            if (trace.MeasurementMode.IsFrequency)
		            {
		                limit.StartOhneCheck = limit.StartOhneCheck / 1000000.0;
		                limit.EndOhneCheck = limit.EndOhneCheck / 1000000.0;
		            }
		            else
		            {
		                limit.StartOhneCheck = limit.StartOhneCheck / 100000.0;
		                limit.EndOhneCheck = limit.EndOhneCheck / 100000.0;

		                if (!trace.UnitMetric)
		                {
		                    limit.StartOhneCheck = limit.StartOhneCheck * 0.3048;    //foot to meter
		                    limit.EndOhneCheck = limit.EndOhneCheck * 0.3048;        //foot to meter
		                }
		            }
		            trace.Limits.Add(limit);
		        }

		        // The raw scale values are read here and converted below in the same way as the
		        // limit heights, so the axis and the limit lines share one unit.
		        trace.ScaleTop = ByteKonvertierungen.GetUInt(data, 68);
		        trace.ScaleBottom = ByteKonvertierungen.GetUInt(data, 72);
		        // Three cases are decoded. LogMag, HlF and VSWR are scaled by -0.001, GroupDelay
		        // and Impedanz by +0.001, and every other mode uses the offset formula in the else
		        // branch.
		        if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
		            trace.MeasurementMode.Mode == MeasurementModes.HlF ||
		            trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
		            trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
		            trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
		        {
		            if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
		                trace.MeasurementMode.Mode == MeasurementModes.HlF ||
		                trace.MeasurementMode.Mode == MeasurementModes.VSWR)
		            {
		                // The sign is flipped while scaling. For example, a raw 15,000 becomes
		                // -15.0. The loop covers every limit already added to the trace.
		                trace.ScaleTop = trace.ScaleTop * (-0.001);
		                trace.ScaleBottom = trace.ScaleBottom * (-0.001);
		                foreach (Limit limit in trace.Limits)
		                {
		                    limit.StartHeight = limit.StartHeight * (-0.001);
		                    limit.EndHeight = limit.EndHeight * (-0.001);
		                }
		            }
		            else
		            {
		                // Same scaling without the sign flip. For example, a raw 2,500 becomes
		                // 2.5.
		                trace.ScaleTop = trace.ScaleTop * 0.001;
		                trace.ScaleBottom = trace.ScaleBottom * 0.001;
		                foreach (Limit limit in trace.Limits)
		                {
		                    limit.StartHeight = limit.StartHeight * 0.001;
		                    limit.EndHeight = limit.EndHeight * 0.001;
		                }
		            }
		        }
		        else
		        {
		            // The raw value is divided by 100 and mirrored around 100. For example, a raw
		            // 12,000 gives -(120 - 100) = -20, and a raw 8,000 gives 20.
		            trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
		            trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
		            foreach (Limit limit in trace.Limits)
		            {
		                limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
		                limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
		            }
		        }

		        // Both values are divided by 100,000. For example, a raw 66,000 becomes 0.66.
		        trace.RelativePropagationVelocy = ByteKonvertierungen.GetUInt(data, 170) / 100000.0;
		        trace.CableLoss = ByteKonvertierungen.GetUInt(data, 174) / 100000.0;
		        // The remaining flags of byte 180 are read here: bit 4 for Cal, bit 1 for CW mode
		        // and bit 2 for the bias tee.
		        trace.Cal = (data[180] & 16) > 0;
		        trace.CWmode = (data[180] & 2) > 0;
		        trace.BiasTee = (data[180] & 4) > 0;
		        // Bit 3 only switches between the two fixed output-power values set below.
		        if ((data[180] & 8) > 0)
		        {
		            trace.OutputPower = 6.0;
		        }
		        else
		        {
		            trace.OutputPower = -30.0;
		        }
		        // The low two bits of byte 181 choose one of four windowing modes. All four values
		        // are covered, so DTFWindowingMode is always set.
		        if ((data[181] & 3) == 0)
		        {
		            trace.DTFWindowingMode = DTFWindowingModes.None;
		        }
		        if ((data[181] & 3) == 1)
		        {
		            trace.DTFWindowingMode = DTFWindowingModes.Nominal;
		        }
		        if ((data[181] & 3) == 2)
		        {
		            trace.DTFWindowingMode = DTFWindowingModes.Medium;
		        }
		        if ((data[181] & 3) == 3)
		        {
		            trace.DTFWindowingMode = DTFWindowingModes.Minimum;
		        }

		        // The point count is a two-byte value at offset 54. Each point takes 8 bytes: a
		        // four-byte gamma divided by 1000, then a four-byte phase divided by 10.
		        points = ByteKonvertierungen.GetUShort(data, 54);

		        for (int i = 0; i < points; i++)
		        {
		            trace.GammaPoints.Add(ByteKonvertierungen.GetInt(data, 192 + i * 8) / 1000.0);
		            trace.PhasePoints.Add(ByteKonvertierungen.GetInt(data, 196 + i * 8) / 10.0);
		        }
		    }

            // S251C layout. Compared with the S251B it has 6 markers, a fixed limit L0 added
            // before the five configurable ones, flags in byte 192 and 193, and point data at
            // offset 228.
            if (Gerät.ToUpper() == "S251C")
            {
                trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät };

                command = new byte[] { 0x11, (byte)index };
                data = Port.ReadBytes(command);
                if (data.Length == 0) { throw new EndOfStreamException("Gerät wurde ausgeschaltet"); }

                trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
                trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();
                trace.MeasurementMode = GetMeasurementMode(data[15]);

                datum = ByteKonvertierungen.GetString(data, 20, 10) + ByteKonvertierungen.GetString(data, 30, 8);
                try
                {
                    trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)), int.Parse(datum.Substring(3, 2)),
                                              int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)), int.Parse(datum.Substring(16, 2)));
                }
                catch { }

                // Here the metric flag is bit 7 (value 128) of byte 192. Bit 0 of the same byte
                // switches the fixed limit on.
                trace.UnitMetric = (data[192] & 128) > 0;

                // Markers
                marker = data[190];
                if (trace.MeasurementMode.IsFrequency)
                {
                    trace.Start = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
                    trace.End = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
                    trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 64);

                    // Six markers, using bits 0 to 5 of the marker byte at offset 190.
                    for (int i = 1; i <= 6; i++)
                    {
                        var position = ByteKonvertierungen.GetUShort(data, 74 + i * 2);

                        var m = new Marker("M" + i, trace, position);
                        m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
                        trace.Markers.Add(m);
                    }
                }
                else
                {
                    // Distance start and end come from offsets 162 and 166. Marker positions are
                    // taken from 170 onward.
                    trace.Start = ByteKonvertierungen.GetUInt(data, 162) / 100000.0;
                    trace.End = ByteKonvertierungen.GetUInt(data, 166) / 100000.0;
                    trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
                    trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
                    trace.MinimumStepSize = 0;
                    if (!trace.UnitMetric)
                    {
                        trace.Start = trace.Start * 0.3048;      //foot to meter
                        trace.End = trace.End * 0.3048;          //foot to meter
                    }

                    for (int i = 1; i <= 6; i++)
                    {
                        var position = ByteKonvertierungen.GetUShort(data, 168 + i * 2);

                        var m = new Marker("M" + i, trace, position);
                        m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
                        trace.Markers.Add(m);
                    }
                }

                // not configurable limits
                var unintLimit = new Limit("L0", trace)
                                     {
                                         StartHeight = ByteKonvertierungen.GetUInt(data, 88),
                                         EndHeight = ByteKonvertierungen.GetUInt(data, 88),
                                         StartOhneCheck = trace.Start,
                                         EndOhneCheck = trace.End,
                                         UseStart = false,
                                         UseEnd = false,
                                         IsOn = (data[192] & 0x01) > 0
                                     };
                // The fixed limit is added first, so the height conversion below also applies to
                // its raw height from offset 88. Its position is copied from the trace's start and
                // end, which are already converted.
                trace.Limits.Add(unintLimit);

                // Limits
                for (int i = 0; i < 5; i++)
                {
                    // The configurable limit blocks start at 92 instead of 84. Their 14-byte
                    // structure matches the S251B.
                    var limit = new Limit("L" + data[92 + i * 14], trace)
                    {
                        IsOn = data[92 + i * 14 + 1] == 1,
                        StartOhneCheck = (double)ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 2),
                        StartHeight = (double)ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 6),
                        EndOhneCheck = (double)ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 8),
                        EndHeight = (double)ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 12)
                    };
                    if (trace.MeasurementMode.IsFrequency)
                    {
                        limit.StartOhneCheck = limit.StartOhneCheck / 1000000.0;
                        limit.EndOhneCheck = limit.EndOhneCheck / 1000000.0;
                    }
                    else
                    {
                        limit.StartOhneCheck = limit.StartOhneCheck / 100000.0;
                        limit.EndOhneCheck = limit.EndOhneCheck / 100000.0;

                        if (!trace.UnitMetric)
                        {
                            limit.StartOhneCheck = limit.StartOhneCheck * 0.3048;    //foot to meter
                            limit.EndOhneCheck = limit.EndOhneCheck * 0.3048;        //foot to meter
                        }
                    }
                    trace.Limits.Add(limit);
                }

                // The scale conversion runs after all limits have been added, so it covers both L0
                // and L1 to L5.
                trace.ScaleTop = ByteKonvertierungen.GetUInt(data, 68);
                trace.ScaleBottom = ByteKonvertierungen.GetUInt(data, 72);
                if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
                    trace.MeasurementMode.Mode == MeasurementModes.HlF ||
                    trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
                    trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
                    trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
                {
                    if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
                        trace.MeasurementMode.Mode == MeasurementModes.HlF ||
                        trace.MeasurementMode.Mode == MeasurementModes.VSWR)
                    {
                        trace.ScaleTop = trace.ScaleTop * (-0.001);
                        trace.ScaleBottom = trace.ScaleBottom * (-0.001);
                        foreach (Limit limit in trace.Limits)
                        {
                            limit.StartHeight = limit.StartHeight * (-0.001);
                            limit.EndHeight = limit.EndHeight * (-0.001);
                        }
                    }
                    else
                    {
                        trace.ScaleTop = trace.ScaleTop * 0.001;
                        trace.ScaleBottom = trace.ScaleBottom * 0.001;
                        foreach (Limit limit in trace.Limits)
                        {
                            limit.StartHeight = limit.StartHeight * 0.001;
                            limit.EndHeight = limit.EndHeight * 0.001;
                        }
                    }
                }
                else
                {
                    trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
                    trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
                    foreach (Limit limit in trace.Limits)
                    {
                        limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
                        limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
                    }
                }

                // These offsets are 12 bytes later than in the S251B layout. Cal is bit 5 here,
                // not bit 4.
                trace.RelativePropagationVelocy = ByteKonvertierungen.GetUInt(data, 182) / 100000.0;
                trace.CableLoss = ByteKonvertierungen.GetUInt(data, 186) / 100000.0;
                trace.Cal = (data[192] & 32) > 0;
                trace.CWmode = (data[192] & 2) > 0;
                trace.BiasTee = (data[192] & 4) > 0;
                if ((data[192] & 8) > 0)
                {
                    trace.OutputPower = 6.0;
                }
                else
                {
                    trace.OutputPower = -30.0;
                }
                if ((data[193] & 3) == 0)
                {
                    trace.DTFWindowingMode = DTFWindowingModes.None;
                }
                if ((data[193] & 3) == 1)
                {
                    trace.DTFWindowingMode = DTFWindowingModes.Nominal;
                }
                if ((data[193] & 3) == 2)
                {
                    trace.DTFWindowingMode = DTFWindowingModes.Medium;
                }
                if ((data[193] & 3) == 3)
                {
                    trace.DTFWindowingMode = DTFWindowingModes.Minimum;
                }

                // Point records are 8 bytes each starting at 228. For example, point 0 has gamma
                // at 228 and phase at 232.
                points = ByteKonvertierungen.GetUShort(data, 54);

                for (int i = 0; i < points; i++)
                {
                    trace.GammaPoints.Add(ByteKonvertierungen.GetInt(data, 228 + i * 8) / 1000.0);
                    trace.PhasePoints.Add(ByteKonvertierungen.GetInt(data, 232 + i * 8) / 10.0);
                }
            }

            // Layout for four B-series models. It has 4 markers, only a fixed limit named L1, and
            // no configurable limits. Nothing is decoded when the mode reports analyzer mode.
            if (Gerät.ToUpper() == "S113B" || Gerät.ToUpper() == "S114B" || Gerät.ToUpper() == "S331B" || Gerät.ToUpper() == "S332B")
            {
                trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät };

                command = new byte[] { 0x11, (byte)index };
                data = Port.ReadBytes(command);
                if (data.Length == 0) { throw new EndOfStreamException("Gerät wurde ausgeschaltet"); }

                trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
                trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();
                trace.MeasurementMode = GetMeasurementMode(data[15]);
                // When the mode is an analyzer mode, the trace keeps only its name, model, version
                // and mode and has no points.
                if (!trace.MeasurementMode.IsAnalyzerMode)
                {
                    datum = ByteKonvertierungen.GetString(data, 20, 10) + ByteKonvertierungen.GetString(data, 30, 8);
                    try
                    {
                        trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)),
                                                  int.Parse(datum.Substring(3, 2)),
                                                  int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)),
                                                  int.Parse(datum.Substring(16, 2)));
                    }
                    catch
                    {
                    }

                    // The metric flag is bit 6 of byte 114, the marker byte is at 112, and the
                    // window bits are in byte 115.
                    trace.UnitMetric = (data[114] & 64) > 0;

                    // Markers
                    marker = data[112];
                    // Frequency start, end and step use the same offsets as the other layouts.
                    // Marker positions start at 76.
                    if (trace.MeasurementMode.IsFrequency)
                    {
                        trace.Start = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
                        trace.End = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
                        trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 64);

                        for (int i = 1; i <= 4; i++)
                        {
                            var position = ByteKonvertierungen.GetUShort(data, 74 + i * 2);

                            var m = new Marker("M" + i, trace, position);
                            m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
                            trace.Markers.Add(m);
                        }
                    }
                    else
                    {
                        // Distance start and end come from offsets 88 and 92. Marker positions
                        // start at 96.
                        trace.Start = ByteKonvertierungen.GetUInt(data, 88) / 100000.0;
                        trace.End = ByteKonvertierungen.GetUInt(data, 92) / 100000.0;
                        trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
                        trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
                        trace.MinimumStepSize = 0;
                        if (!trace.UnitMetric)
                        {
                            trace.Start = trace.Start * 0.3048;      //foot to meter
                            trace.End = trace.End * 0.3048;          //foot to meter
                        }

                        for (int i = 1; i <= 4; i++)
                        {
                            var position = ByteKonvertierungen.GetUShort(data, 94 + i * 2);

                            var m = new Marker("M" + i, trace, position);
                            m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
                            trace.Markers.Add(m);
                        }
                    }

                    // not configurable limits
                    var unintLimit = new Limit("L1", trace)
                                         {
                                             StartHeight = ByteKonvertierungen.GetUInt(data, 84),
                                             EndHeight = ByteKonvertierungen.GetUInt(data, 84),
                                             StartOhneCheck = trace.Start,
                                             EndOhneCheck = trace.End,
                                             UseStart = false,
                                             UseEnd = false,
                                             IsOn = (data[114] & 0x01) > 0
                                         };
                    // The fixed limit's raw height comes from offset 84. It is scaled together
                    // with the axis below, and its on flag is bit 0 of byte 114.
                    trace.Limits.Add(unintLimit);

                    trace.ScaleTop = ByteKonvertierungen.GetUInt(data, 68);
                    trace.ScaleBottom = ByteKonvertierungen.GetUInt(data, 72);
                    if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
                        trace.MeasurementMode.Mode == MeasurementModes.HlF ||
                        trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
                        trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
                        trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
                    {
                        if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
                            trace.MeasurementMode.Mode == MeasurementModes.HlF ||
                            trace.MeasurementMode.Mode == MeasurementModes.VSWR)
                        {
                            trace.ScaleTop = trace.ScaleTop * (-0.001);
                            trace.ScaleBottom = trace.ScaleBottom * (-0.001);
                            foreach (Limit limit in trace.Limits)
                            {
                                limit.StartHeight = limit.StartHeight * (-0.001);
                                limit.EndHeight = limit.EndHeight * (-0.001);
                            }
                        }
                        else
                        {
                            trace.ScaleTop = trace.ScaleTop * 0.001;
                            trace.ScaleBottom = trace.ScaleBottom * 0.001;
                            foreach (Limit limit in trace.Limits)
                            {
                                limit.StartHeight = limit.StartHeight * 0.001;
                                limit.EndHeight = limit.EndHeight * 0.001;
                            }
                        }
                    }
                    else
                    {
                        trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
                        trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
                        foreach (Limit limit in trace.Limits)
                        {
                            limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
                            limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
                        }
                    }

                    // Propagation velocity and cable loss are at 104 and 108, divided by 100,000.
                    // CW mode, bias tee and output power are fixed values in this layout.
                    trace.RelativePropagationVelocy = ByteKonvertierungen.GetUInt(data, 104) / 100000.0;
                    trace.CableLoss = ByteKonvertierungen.GetUInt(data, 108) / 100000.0;
                    trace.Cal = (data[114] & 16) > 0;
                    trace.CWmode = false;
                    trace.BiasTee = false;
                    trace.OutputPower = 6.0;
                    if ((data[115] & 3) == 0)
                    {
                        trace.DTFWindowingMode = DTFWindowingModes.None;
                    }
                    if ((data[115] & 3) == 1)
                    {
                        trace.DTFWindowingMode = DTFWindowingModes.Nominal;
                    }
                    if ((data[115] & 3) == 2)
                    {
                        trace.DTFWindowingMode = DTFWindowingModes.Medium;
                    }
                    if ((data[115] & 3) == 3)
                    {
                        trace.DTFWindowingMode = DTFWindowingModes.Minimum;
                    }

                    // Points start at 126, with 8 bytes per point. For example, point 1 has gamma
                    // at 134 and phase at 138.
                    points = ByteKonvertierungen.GetUShort(data, 54);

                    for (int i = 0; i < points; i++)
                    {
                        trace.GammaPoints.Add(ByteKonvertierungen.GetInt(data, 126 + i * 8) / 1000.0);
                        trace.PhasePoints.Add(ByteKonvertierungen.GetInt(data, 130 + i * 8) / 10.0);
                    }
                }
            }

            // Layout for the D-series models and JD725A. It uses request code 0x21 and has two
            // sub-layouts: a cable/antenna trace, or an analyzer trace that is rebuilt as a
            // TraceAnlyzer.
            if (Gerät.ToUpper() == "S331D" || Gerät.ToUpper() == "S332D" || Gerät.ToUpper() == "S311D" ||
			    Gerät.ToUpper() == "S312D" || Gerät.ToUpper() == "JD725A")
			{
				trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät };

				command = new byte[] { 0x21, (byte)index };
				data = Port.ReadBytes(command);
				if (data.Length == 0) { throw new EndOfStreamException("Gerät wurde ausgeschaltet"); }

				trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
				trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();
				var measureMode = GetMeasurementMode(data[15]);
				// An unmapped mode byte ends the read with null. The completion handler then skips
				// this entry without an error.
				if (measureMode == null) { return null; }
				trace.MeasurementMode = measureMode;

				datum = ByteKonvertierungen.GetString(data, 20, 10) + ByteKonvertierungen.GetString(data, 30, 8);
				try
				{
					trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)), int.Parse(datum.Substring(3, 2)),
					                          int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)), int.Parse(datum.Substring(16, 2)));
				}
				catch { }

				// The mode decides the sub-layout. The else branch decodes analyzer data from
				// different offsets.
				if (!trace.MeasurementMode.IsAnalyzerMode)
				{
					trace.UnitMetric = (data[196] & 128) > 0;

					// Markers
					marker = data[194];
					// This first value from byte 195 is replaced by the two-byte count at offset
					// 54 before the points are read.
					points = data[195];
					if (trace.MeasurementMode.IsFrequency)
					{
						trace.Start = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
						trace.End = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
						// In this layout, frequency mode sets both start/end and the frequency
						// range from the same two fields.
						trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
						trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
						trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 64);

						for (int i = 1; i <= 6; i++)
						{
							var position = ByteKonvertierungen.GetUShort(data, 74 + i * 2);

							var m = new Marker("M" + i, trace, position);
							m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
							trace.Markers.Add(m);
						}
					}
					else
					{
						// Distance values use offsets 162 and 166, as in the S251C. Marker
						// positions start at 170.
						trace.Start = ByteKonvertierungen.GetUInt(data, 162) / 100000.0;
						trace.End = ByteKonvertierungen.GetUInt(data, 166) / 100000.0;
						trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0;
						trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0;
						trace.MinimumStepSize = 0;
						if (!trace.UnitMetric)
						{
							trace.Start = trace.Start * 0.3048;      //foot to meter
							trace.End = trace.End * 0.3048;          //foot to meter
						}

						for (int i = 1; i <= 6; i++)
						{
							var position = ByteKonvertierungen.GetUShort(data, 168 + i * 2);

							var m = new Marker("M" + i, trace, position);
							m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
							trace.Markers.Add(m);
						}
					}

					// not configurable limits
					var unintLimit = new Limit("L0", trace)
					                     {
					                         StartHeight = ByteKonvertierungen.GetUInt(data, 88),
					                         EndHeight = ByteKonvertierungen.GetUInt(data, 88),
					                         StartOhneCheck = trace.Start,
					                         EndOhneCheck = trace.End,
					                         UseStart = false,
					                         UseEnd = false,
					                         IsOn = (data[196] & 0x01) > 0
					                     };
					// Fixed limit L0, with its raw height from offset 88 and its on flag in bit 0
					// of byte 196. It is added before L1 to L5, so the later height conversion
					// covers it too.
					trace.Limits.Add(unintLimit);

					//Limits
					for (int i = 0; i < 5; i++)
					{
						// Five 14-byte limit blocks from offset 92, decoded as in the S251C.
						var limit = new Limit("L" + data[92 + i * 14], trace)
						{
							IsOn = data[92 + i * 14 + 1] == 1,
							StartOhneCheck = (double) ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 2),
							StartHeight = (double) ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 6),
							EndOhneCheck = (double) ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 8),
							EndHeight = (double) ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 12)
						};
						if (trace.MeasurementMode.IsFrequency)
						{
							limit.StartOhneCheck = limit.StartOhneCheck / 1000000.0;
							limit.EndOhneCheck = limit.EndOhneCheck / 1000000.0;
						}
						else
						{
							limit.StartOhneCheck = limit.StartOhneCheck / 100000.0;
							limit.EndOhneCheck = limit.EndOhneCheck / 100000.0;

							if (!trace.UnitMetric)
							{
								limit.StartOhneCheck = limit.StartOhneCheck * 0.3048;    //foot to meter
								limit.EndOhneCheck = limit.EndOhneCheck * 0.3048;        //foot to meter
							}
						}
						trace.Limits.Add(limit);
					}

					trace.ScaleTop = ByteKonvertierungen.GetUInt(data, 68);
					trace.ScaleBottom = ByteKonvertierungen.GetUInt(data, 72);
					if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
						trace.MeasurementMode.Mode == MeasurementModes.HlF ||
						trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
						trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
						trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
					{
						if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
							trace.MeasurementMode.Mode == MeasurementModes.HlF ||
							trace.MeasurementMode.Mode == MeasurementModes.VSWR)
						{
							trace.ScaleTop = trace.ScaleTop * (-0.001);
							trace.ScaleBottom = trace.ScaleBottom * (-0.001);
							foreach (Limit limit in trace.Limits)
							{
								limit.StartHeight = limit.StartHeight * (-0.001);
								limit.EndHeight = limit.EndHeight * (-0.001);
							}
						}
						else
						{
							trace.ScaleTop = trace.ScaleTop * 0.001;
							trace.ScaleBottom = trace.ScaleBottom * 0.001;
							foreach (Limit limit in trace.Limits)
							{
								limit.StartHeight = limit.StartHeight * 0.001;
								limit.EndHeight = limit.EndHeight * 0.001;
							}
						}
					}
					else
					{
						trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
						trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
						foreach (Limit limit in trace.Limits)
						{
							limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
							limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
						}
					}

					trace.RelativePropagationVelocy = ByteKonvertierungen.GetUInt(data, 182) / 100000.0;
					trace.CableLoss = ByteKonvertierungen.GetUInt(data, 186) / 100000.0;
					// Cal is read from bit 0 of byte 198, while CW mode comes from bit 1 of byte
					// 196.
					trace.Cal = (data[198] & 1) > 0;
					trace.CWmode = (data[196] & 2) > 0;
					trace.BiasTee = false;
					// This layout reads no output-power or bias-tee bits. Both are set to fixed
					// values.
					trace.OutputPower = -10.0;
					if ((data[197] & 3) == 0)
					{
						trace.DTFWindowingMode = DTFWindowingModes.None;
					}
					if ((data[197] & 3) == 1)
					{
						trace.DTFWindowingMode = DTFWindowingModes.Nominal;
					}
					if ((data[197] & 3) == 2)
					{
						trace.DTFWindowingMode = DTFWindowingModes.Medium;
					}
					if ((data[197] & 3) == 3)
					{
						trace.DTFWindowingMode = DTFWindowingModes.Minimum;
					}

					points = ByteKonvertierungen.GetUShort(data, 54);

					for (int i = 0; i < points; i++)
					{
						// Points start at 324. Gamma is divided by 10,000 here instead of 1000.
						// For example, a raw 5,000 becomes 0.5.
						trace.GammaPoints.Add(ByteKonvertierungen.GetInt(data, 324 + i * 8) / 10000.0);
						trace.PhasePoints.Add(ByteKonvertierungen.GetInt(data, 328 + i * 8) / 10.0);
					}
				}
				else
				{
					// Analyzer traces are a TraceAnlyzer. The header fields are first set on the
					// plain trace, then copied across, and the reference is swapped so the method
					// returns the analyzer object.
					var traceA = new TraceAnlyzer(datensatz);

					// Copy Trace
					trace.Name = traceInfo.Name;
					trace.SerialNumber = traceInfo.SerialNumber;
					trace.Gerät = traceInfo.Gerät;
					traceA.SoftwareVersion = trace.SoftwareVersion;
					traceA.Gerät = trace.Gerät;
					traceA.SerialNumber = trace.SerialNumber;
					traceA.Zeit = trace.Zeit;
					traceA.MeasurementMode = trace.MeasurementMode;
					traceA.Index = trace.Index;
					traceA.Name = trace.Name;
					traceA.OutputPower = -10.0;
					// From here on, trace and traceA point to the same object. The fixed limit
					// below therefore takes traceA's start and end.
					trace = traceA;

					// Frequency values are divided by 1,000,000 and then multiplied by this
					// factor. For example, a raw 2,000,000 with a factor of 1000 gives 2000.
					traceA.FrequencyScaleFactor = ByteKonvertierungen.GetUShort(data, 334);

					traceA.Start = ByteKonvertierungen.GetUInt(data, 56) / 1000000.0 * traceA.FrequencyScaleFactor;
					traceA.End = ByteKonvertierungen.GetUInt(data, 60) / 1000000.0 * traceA.FrequencyScaleFactor;
					traceA.Center = ByteKonvertierungen.GetUInt(data, 64) / 1000000.0 * traceA.FrequencyScaleFactor;
					traceA.FrequencySpan = ByteKonvertierungen.GetUInt(data, 68) / 1000000.0 * traceA.FrequencyScaleFactor;
					traceA.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 72);
					// Level values are stored with an offset. The raw value is divided by 1000 and
					// then 270 is subtracted. For example, a raw 250,000 gives -20.
					traceA.RefLevel = (ByteKonvertierungen.GetUInt(data, 76) / 1000.0) - 270.0;
					// The per-division value is read as unsigned, divided by 1000 and negated.
					traceA.ScalePerDiv = -ByteKonvertierungen.GetUInt(data, 80) / 1000.0;

					// Markers
					marker = data[291];
					// Six markers with positions at 84+i*2. Marker i+1 is on when bit i of byte
					// 291 is set.
					for (int i = 0; i < 6; i++)
					{
						var m = new Marker("M" + (i + 1), traceA)
						        {
						            Position = ByteKonvertierungen.GetUShort(data, 84 + i * 2),
						            IsOn = ((int) Math.Pow(2, i) & marker) > 0
						        };
					    traceA.Markers.Add(m);
					}

				    // not configurable limits
				    var unintLimit = new Limit("L0", trace)
				    {
				        StartHeight = (ByteKonvertierungen.GetUInt(data, 96) / 1000.0) - 270,
				        EndHeight = (ByteKonvertierungen.GetUInt(data, 96) / 1000.0) - 270, 
				        StartOhneCheck = trace.Start,
				        EndOhneCheck = trace.End,
				        UseStart = false,
				        UseEnd = false,
				        IsOn = (data[294] & 0x04) > 0
				    };
				    // The fixed limit's level at offset 96 uses the same /1000 - 270 rule. Its on
				    // flag is bit 2 of byte 294.
				    trace.Limits.Add(unintLimit);

                    // configurable limits
					marker = (int) ByteKonvertierungen.GetUInt(data, 293);
					// Four bytes from offset 293 hold two bits per limit. The shift is done before
					// the mask, so limit i tests bit 19-2i. For example, i = 0 tests bit 19 and i
					// = 9 tests bit 1.
					for (int i = 0; i < 10; i++)
					{
						// Each limit is a 16-byte block at 100+i*16: start frequency, start level
						// at +4, end frequency at +8 and end level at +12. For example, the block
						// for i = 9 ends at 259, just before the RBW field.
						var limit = new Limit("L" + (i + 1), traceA)
						            	{
						            		IsOn = (marker >> (9 - i)*2 & 2) > 0,
						            		StartOhneCheck = ByteKonvertierungen.GetUInt(data, 100 + i*16) / 1000000.0 * traceA.FrequencyScaleFactor,
						            		StartHeight = (ByteKonvertierungen.GetUInt(data, 100 + i*16 + 4) /1000.0) - 270.0,
						            		EndOhneCheck = ByteKonvertierungen.GetUInt(data, 100 + i*16 + 8) / 1000000.0 * traceA.FrequencyScaleFactor,
						            		EndHeight = (ByteKonvertierungen.GetUInt(data, 100 + i*16 + 12) /1000.0) - 270.0
						            	};
                        // This applies to i = 4 to 9, that is L5 to L10. L1 to L4 keep the Limit
                        // default.
                        if (i > 3)  // Forcing to lower limit type
                        {
                            limit.IsUpperLimit = false;
                        }
                        
					    traceA.Limits.Add(limit);
					}

					// Both bandwidth settings are stored as raw unsigned values without scaling.
					traceA.RBW_Setting = ByteKonvertierungen.GetUInt(data, 260);
					traceA.VBW_Setting = ByteKonvertierungen.GetUInt(data, 264);

					// This four-byte value starts at 271. The attenuation value is divided by
					// 1000.
					traceA.Attenuation = ByteKonvertierungen.GetUInt(data, 271)/1000.0;

					// Bits 4 to 7 of byte 292 are four separate switches.
					traceA.PreAmpMode = (data[292] & 0x10) > 0;
					traceA.PreAmpStatus = (data[292] & 0x20) > 0;
					traceA.Dynamic_Attenuation = (data[292] & 0x40) > 0;
					traceA.Normalization = (data[292] & 0x80) > 0;

					// Bits 1 and 2 of byte 293 choose one of four detection names. All four values
					// are covered.
					if (((data[293] >> 1) & 0x03) == 0) { traceA.DetectionAlg = "Pos. Peak"; }
					if (((data[293] >> 1) & 0x03) == 1) { traceA.DetectionAlg = "RMS Average"; }
					if (((data[293] >> 1) & 0x03) == 2) { traceA.DetectionAlg = "Neg. Peak"; }
					if (((data[293] >> 1) & 0x03) == 3) { traceA.DetectionAlg = "Sampling Mode"; }

					// The offset uses the same /1000 - 270 rule as the other levels.
					traceA.ReferenceLevelOffset = (ByteKonvertierungen.GetUInt(data, 298)/1000.0) - 270.0;
					traceA.MinSweepTime = ByteKonvertierungen.GetUInt(data, 322)/1000000.0;

					// The impedance defaults to 50 and becomes 75 only for the two listed values
					// of byte 331.
					traceA.Impedance = 50;
					if (data[331] == 10 || data[331] == 12) {traceA.Impedance = 75;}

					// Bits 2, 3 and 5 of byte 330 give max hold, min hold and bias tee. Bit 4 is
					// used only for the Cal flag below.
					traceA.IsMinHold = (data[330] & 0x08) > 0;
					traceA.IsMaxHold = (data[330] & 0x04) > 0;
					traceA.BiasTee = (data[330] & 0x20) > 0;
					traceA.FrequencyRangeMin = ByteKonvertierungen.GetUInt(data, 336);
					traceA.FrequencyRangeMax = ByteKonvertierungen.GetUInt(data, 340);

					// The tracking generator is always marked as set, with a fixed value of -10.
					traceA.TrackingGeneratorIsSet = true;
					traceA.TrackingGenerator = -10;
					// Only the background-noise mode reads Cal from the device. Every other
					// analyzer mode counts as calibrated.
					if (traceA.MeasurementMode.Mode == MeasurementModes.NF_Untergrund_Rauschen)
					{
					    traceA.Cal = (data[330] & 0x10) > 0;
					}
					else
					{
					    traceA.Cal = true;
					}

					// Analyzer traces have only gamma values, as four-byte levels from offset 431,
					// with no phase. For example, a raw 200,000 becomes -70.
					points = ByteKonvertierungen.GetUShort(data, 54);

					for (int i = 0; i < points; i++)
					{
						traceA.GammaPoints.Add((ByteKonvertierungen.GetInt(data, 431 + i*4) /1000.0) - 270.0 );
					}
				}
			}

			// S810D/S820D layout. It is close to the D-series cable layout, but frequencies are
			// divided by 100,000, cable loss and cut-off sit at 211 and 215, and no propagation
			// velocity is read.
			if (Gerät.ToUpper() == "S810D" || Gerät.ToUpper() == "S820D")
			{
				trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät };

				command = new byte[] { 0x21, (byte)index };
				data = Port.ReadBytes(command);
				if (data.Length == 0) { throw new EndOfStreamException("Gerät wurde ausgeschaltet"); }

				trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
				trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();
				var measureMode = GetMeasurementMode(data[15]);
				if (measureMode == null) { return null; }
				trace.MeasurementMode = measureMode;

				datum = ByteKonvertierungen.GetString(data, 20, 10) + ByteKonvertierungen.GetString(data, 30, 8);
				try
				{
					trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)), int.Parse(datum.Substring(3, 2)),
					                          int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)), int.Parse(datum.Substring(16, 2)));
				}
				catch { }

				trace.UnitMetric = (data[196] & 128) > 0;

				// Markers
				marker = data[194];
				points = data[195];
				if (trace.MeasurementMode.IsFrequency)
				{
					// Unlike the other layouts, the frequency start and end are divided by 100,000
					// here. For example, a raw 1,500,000 becomes 15.
					trace.Start = ByteKonvertierungen.GetUInt(data, 56) / 100000.0;
					trace.End = ByteKonvertierungen.GetUInt(data, 60) / 100000.0;
					trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 64);

					for (int i = 1; i <= 6; i++)
					{
						var position = ByteKonvertierungen.GetUShort(data, 74 + i * 2);

						var m = new Marker("M" + i, trace, position);
						m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
						trace.Markers.Add(m);
					}
				}
				else
				{
					trace.Start = ByteKonvertierungen.GetUInt(data, 162) / 100000.0;
					trace.End = ByteKonvertierungen.GetUInt(data, 166) / 100000.0;
					// The frequency range of a distance trace also uses the 100,000 divisor.
					trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 56) / 100000.0;
					trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 60) / 100000.0;
					trace.MinimumStepSize = 0;
					if (!trace.UnitMetric)
					{
						trace.Start = trace.Start * 0.3048;      //foot to meter
						trace.End = trace.End * 0.3048;          //foot to meter
					}

					for (int i = 1; i <= 6; i++)
					{
						var position = ByteKonvertierungen.GetUShort(data, 168 + i * 2);

						var m = new Marker("M" + i, trace, position);
						m.IsOn = ((int)Math.Pow(2, i - 1) & marker) > 0;
						trace.Markers.Add(m);
					}
				}

				// not configurable limits
				var unintLimit = new Limit("L0", trace)
				                     {
				                         StartHeight = ByteKonvertierungen.GetUInt(data, 88),
				                         EndHeight = ByteKonvertierungen.GetUInt(data, 88),
				                         StartOhneCheck = trace.Start,
				                         EndOhneCheck = trace.End,
				                         UseStart = false,
				                         UseEnd = false,
				                         IsOn = (data[196] & 0x01) > 0
				                     };
				trace.Limits.Add(unintLimit);

				// Limits
				for (int i = 0; i < 5; i++)
				{
					var limit = new Limit("L" + data[92 + i * 14], trace)
					{
						IsOn = data[92 + i * 14 + 1] == 1,
						StartOhneCheck = (double) ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 2),
						StartHeight = (double) ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 6),
						EndOhneCheck = (double) ByteKonvertierungen.GetUInt(data, 92 + i * 14 + 8),
						EndHeight = (double) ByteKonvertierungen.GetUShort(data, 92 + i * 14 + 12)
					};
					if (trace.MeasurementMode.IsFrequency)
					{
						limit.StartOhneCheck = limit.StartOhneCheck / 1000000.0;
						limit.EndOhneCheck = limit.EndOhneCheck / 1000000.0;
					}
					else
					{
						limit.StartOhneCheck = limit.StartOhneCheck / 100000.0;
						limit.EndOhneCheck = limit.EndOhneCheck / 100000.0;

						if (!trace.UnitMetric)
						{
							limit.StartOhneCheck = limit.StartOhneCheck * 0.3048;    //foot to meter
							limit.EndOhneCheck = limit.EndOhneCheck * 0.3048;        //foot to meter
						}
					}
					trace.Limits.Add(limit);
				}

				trace.ScaleTop = ByteKonvertierungen.GetUInt(data, 68);
				trace.ScaleBottom = ByteKonvertierungen.GetUInt(data, 72);
				if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
					trace.MeasurementMode.Mode == MeasurementModes.HlF ||
					trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
					trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
					trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
				{
					if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
						trace.MeasurementMode.Mode == MeasurementModes.HlF ||
						trace.MeasurementMode.Mode == MeasurementModes.VSWR)
					{
						trace.ScaleTop = trace.ScaleTop * (-0.001);
						trace.ScaleBottom = trace.ScaleBottom * (-0.001);
						foreach (Limit limit in trace.Limits)
						{
							limit.StartHeight = limit.StartHeight * (-0.001);
							limit.EndHeight = limit.EndHeight * (-0.001);
						}
					}
					else
					{
						trace.ScaleTop = trace.ScaleTop * 0.001;
						trace.ScaleBottom = trace.ScaleBottom * 0.001;
						foreach (Limit limit in trace.Limits)
						{
							limit.StartHeight = limit.StartHeight * 0.001;
							limit.EndHeight = limit.EndHeight * 0.001;
						}
					}
				}
				else
				{
					trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
					trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
					foreach (Limit limit in trace.Limits)
					{
						limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
						limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
					}
				}

				trace.CableLoss = ByteKonvertierungen.GetUInt(data, 211) / 100000.0;
				trace.Cal = (data[198] & 1) > 0;
				trace.CWmode = (data[196] & 2) > 0;
				// The cut-off value is divided by 100,000 and stored in the trace's existing
				// CutOff object.
				trace.CutOff.Value = ByteKonvertierungen.GetUInt(data, 215) / 100000.0;
				trace.BiasTee = false;
				// Output power is fixed at 0 here. Bias tee is also fixed and not read from the
				// reply.
				trace.OutputPower = 0.0;
				if ((data[197] & 3) == 0)
				{
					trace.DTFWindowingMode = DTFWindowingModes.None;
				}
				if ((data[197] & 3) == 1)
				{
					trace.DTFWindowingMode = DTFWindowingModes.Nominal;
				}
				if ((data[197] & 3) == 2)
				{
					trace.DTFWindowingMode = DTFWindowingModes.Medium;
				}
				if ((data[197] & 3) == 3)
				{
					trace.DTFWindowingMode = DTFWindowingModes.Minimum;
				}

				points = ByteKonvertierungen.GetUShort(data, 54);

				for (int i = 0; i < points; i++)
				{
					// Point data matches the D-series cable layout: 8 bytes per point from 324,
					// with gamma divided by 10,000.
					trace.GammaPoints.Add(ByteKonvertierungen.GetInt(data, 324 + i * 8) / 10000.0);
					trace.PhasePoints.Add(ByteKonvertierungen.GetInt(data, 328 + i * 8) / 10.0);
				}
			}

			// S331A layout. It uses slot numbers 1 to 40, a 604-byte trace reply, the measurement
			// type taken from flag bits, a fixed 130 points, and a second request that replaces
			// the markers.
			if (Gerät.ToUpper() == "S331A")
			{
				trace = new Trace(datensatz) { Name = traceInfo.Name, SerialNumber = traceInfo.SerialNumber, Gerät = traceInfo.Gerät };
				// The display name becomes the slot number. For example, queue index 0 is named
				// "1", which matches the slot requested below.
				trace.Name = (index + 1).ToString();

				command = new byte[] { 0x11, (byte)(index + 1) };
				data = Port.ReadBytes(command);

				// Only a reply of exactly 604 bytes is decoded. Any other length, including an
				// empty one, returns a trace with just the name and the TraceInfo fields.
				if (data.Length == 604)
				{
					trace.Gerät = ByteKonvertierungen.GetString(data, 4, 7).Trim();
					trace.SoftwareVersion = ByteKonvertierungen.GetString(data, 11, 4).Trim();

					// Bits 4 and 5 of byte 83 choose the type group, and byte 39 chooses within
					// the first two groups. For example, 0x10 with byte 39 nonzero gives VSWR.
					if ((data[83] & 0x30) == 0)
					{
						if (data[39] == 0)
						{
							trace.MeasurementMode = new MeasurementMode(MeasurementModes.GroupDelay);
						}
						else
						{
							trace.MeasurementMode = new MeasurementMode(MeasurementModes.Impedanz);
						}
					}
					else if ((data[83] & 0x30) == 0x10)
					{
						if (data[39] == 0)
						{
							trace.MeasurementMode = new MeasurementMode(MeasurementModes.LogMag);
						}
						else
						{
							trace.MeasurementMode = new MeasurementMode(MeasurementModes.VSWR);
						}
					}
					else if ((data[83] & 0x30) == 0x20)
					{
						trace.MeasurementMode = new MeasurementMode(MeasurementModes.HlF);
					}
					else
					{
						// A value of 0x30 ends up here. worker_DoWork catches this and turns it
						// into an error string, so the slot is skipped and the queue continues.
						throw new Exception("Unbekannter Messtyp");
					}

					if (!trace.MeasurementMode.IsAnalyzerMode)
					{
						// The date fields start at 15 and 25 in this layout. The character
						// positions inside the string are the same as in the other layouts.
						datum = ByteKonvertierungen.GetString(data, 15, 10) + ByteKonvertierungen.GetString(data, 25, 8);
						try
						{
							trace.Zeit = new DateTime(int.Parse(datum.Substring(6, 4)), int.Parse(datum.Substring(0, 2)), int.Parse(datum.Substring(3, 2)),
							                          int.Parse(datum.Substring(10, 2)), int.Parse(datum.Substring(13, 2)), int.Parse(datum.Substring(16, 2)));
						}
						catch { }

						// Byte 82 carries several flags: bit 5 for metric units, bit 0 for the
						// fixed limit, bit 3 for Cal, and bits 1 and 2 for the markers.
						trace.UnitMetric = (data[82] & 32) > 0;

						//Marker
						marker = data[82];
						if (trace.MeasurementMode.IsFrequency)
						{
							trace.Start = ByteKonvertierungen.GetUInt(data, 40) / 1000000.0;
							trace.End = ByteKonvertierungen.GetUInt(data, 44) / 1000000.0;
							trace.MinimumStepSize = ByteKonvertierungen.GetUInt(data, 48);

							for (int i = 1; i <= 2; i++)
							{
								var position = ByteKonvertierungen.GetUShort(data, 54 + i * 2);

								var m = new Marker("M" + i, trace, position);
								// Here marker i uses bit i rather than bit i-1, so M1 is bit 1 and
								// M2 is bit 2. This keeps clear of the limit flag in bit 0.
								m.IsOn = ((int)Math.Pow(2, i) & marker) > 0;
								trace.Markers.Add(m);
							}

							// not configurable limits
							var unintLimit = new Limit("L1", trace)
							                     {
							                         StartHeight = ByteKonvertierungen.GetUShort(data, 60),
							                         EndHeight = ByteKonvertierungen.GetUShort(data, 60),
							                         StartOhneCheck = trace.Start,
							                         EndOhneCheck = trace.End,
							                         UseStart = false,
							                         UseEnd = false,
							                         IsOn = (data[82] & 0x01) > 0
							                     };
							// The fixed limit takes its height from the two-byte value at 60 in
							// both the frequency and the distance branch.
							trace.Limits.Add(unintLimit);
						}
						else
						{
							// Distance start and end come from offsets 62 and 66. Marker positions
							// are taken from 70 onward.
							trace.Start = ByteKonvertierungen.GetUInt(data, 62) / 100000.0;
							trace.End = ByteKonvertierungen.GetUInt(data, 66) / 100000.0;
							trace.StartFrequency = ByteKonvertierungen.GetUInt(data, 40) / 1000000.0;
							trace.StopFrequency = ByteKonvertierungen.GetUInt(data, 44) / 1000000.0;
							trace.MinimumStepSize = 0;
							if (!trace.UnitMetric)
							{
								trace.Start = trace.Start * 0.3048;      //foot to meter
								trace.End = trace.End * 0.3048;          //foot to meter
							}

							for (int i = 1; i <= 2; i++)
							{
								var position = ByteKonvertierungen.GetUShort(data, 68 + i * 2);

								var m = new Marker("M" + i, trace, position);
								m.IsOn = ((int)Math.Pow(2, i) & marker) > 0;
								trace.Markers.Add(m);
							}

							// not configurable limits
							var unintLimit = new Limit("L1", trace)
							                     {
							                         StartHeight = ByteKonvertierungen.GetUShort(data, 60),
							                         EndHeight = ByteKonvertierungen.GetUShort(data, 60),
							                         StartOhneCheck = trace.Start,
							                         EndOhneCheck = trace.End,
							                         UseStart = false,
							                         UseEnd = false,
							                         IsOn = (data[82] & 0x01) > 0
							                     };
							trace.Limits.Add(unintLimit);
						}

						// The scale values here are two bytes each, at 52 and 54. They are
						// converted with the same mode rules as in the other layouts.
						trace.ScaleTop = ByteKonvertierungen.GetUShort(data, 52);
						trace.ScaleBottom = ByteKonvertierungen.GetUShort(data, 54);
						if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
							trace.MeasurementMode.Mode == MeasurementModes.HlF ||
							trace.MeasurementMode.Mode == MeasurementModes.VSWR ||
							trace.MeasurementMode.Mode == MeasurementModes.GroupDelay ||
							trace.MeasurementMode.Mode == MeasurementModes.Impedanz)
						{
							if (trace.MeasurementMode.Mode == MeasurementModes.LogMag ||
								trace.MeasurementMode.Mode == MeasurementModes.HlF ||
								trace.MeasurementMode.Mode == MeasurementModes.VSWR)
							{
								trace.ScaleTop = trace.ScaleTop * (-0.001);
								trace.ScaleBottom = trace.ScaleBottom * (-0.001);
								foreach (Limit limit in trace.Limits)
								{
									limit.StartHeight = limit.StartHeight * (-0.001);
									limit.EndHeight = limit.EndHeight * (-0.001);
								}
							}
							else
							{
								trace.ScaleTop = trace.ScaleTop * 0.001;
								trace.ScaleBottom = trace.ScaleBottom * 0.001;
								foreach (Limit limit in trace.Limits)
								{
									limit.StartHeight = limit.StartHeight * 0.001;
									limit.EndHeight = limit.EndHeight * 0.001;
								}
							}
						}
						else
						{
							trace.ScaleTop = -(trace.ScaleTop / 100.0 - 100.0);
							trace.ScaleBottom = -(trace.ScaleBottom / 100.0 - 100.0);
							foreach (Limit limit in trace.Limits)
							{
								limit.StartHeight = -(limit.StartHeight / 100.0 - 100.0);
								limit.EndHeight = -(limit.EndHeight / 100.0 - 100.0);
							}
						}

						// Propagation velocity and cable loss sit at 74 and 78, divided by
						// 100,000.
						trace.RelativePropagationVelocy = ByteKonvertierungen.GetUInt(data, 74) / 100000.0;
						trace.CableLoss = ByteKonvertierungen.GetUInt(data, 78) / 100000.0;
						trace.Cal = (data[82] & 0x8) > 0;
						trace.CWmode = false;
						trace.BiasTee = false;
						trace.OutputPower = 6.0;
						if ((data[83] & 3) == 0)
						{
							trace.DTFWindowingMode = DTFWindowingModes.None;
						}
						if ((data[83] & 3) == 1)
						{
							trace.DTFWindowingMode = DTFWindowingModes.Nominal;
						}
						if ((data[83] & 3) == 2)
						{
							trace.DTFWindowingMode = DTFWindowingModes.Medium;
						}
						if ((data[83] & 3) == 3)
						{
							trace.DTFWindowingMode = DTFWindowingModes.Minimum;
						}

						// The point count is fixed at 130, with 4 bytes per point: a two-byte
						// gamma divided by 1000 and a two-byte phase divided by 10. The last phase
						// sits at 86+129*4 = 602, which ends exactly at the last byte of the
						// 604-byte reply.
						points = 130;

						for (int i = 0; i < points; i++)
						{
							trace.GammaPoints.Add(ByteKonvertierungen.GetUShort(data, 84 + i * 4) / 1000.0);
							trace.PhasePoints.Add(ByteKonvertierungen.GetUShort(data, 86 + i * 4) / 10.0);
						}
					}

					command = new byte[] { 0x32, (byte)(index + 1) };
					data = Port.ReadBytes(command);
					// Only a reply of exactly 25 bytes replaces the markers: four 6-byte blocks
					// after a leading byte. Any other length keeps the markers already decoded, if
					// any.
					if (data.Length == 25)
					{
						// The two markers from the trace reply are dropped and replaced by the
						// four from this reply.
						trace.Markers.Clear();
						for (int i = 0; i < 4; i++)
						{
							if (trace.MeasurementMode.IsFrequency)
							{
								// Block i has its on flag at 1+i*6, its frequency position at
								// 3+i*6 and its distance position at 5+i*6. For example, marker 4
								// reads its flag at 19 and its position at 21 or 23.
								var position = ByteKonvertierungen.GetUShort(data, 3 + i * 6);

								var m = new Marker("M" + (i + 1), trace, position);
								m.IsOn = data[1 + i * 6] > 0;
								trace.Markers.Add(m);
							}
							else
							{
								var position = ByteKonvertierungen.GetUShort(data, 5 + i * 6);

								var m = new Marker("M" + (i + 1), trace, position);
								m.IsOn = data[1 + i * 6] > 0;
								trace.Markers.Add(m);
							}
						}
					}
				}
			}
            // This is null when no model branch matched. The completion handler skips null
            // results.
            return trace;
		}

		/// <summary>
		/// Maps the mode byte at offset 15 of a trace reply to a MeasurementMode. Values outside
		/// the listed eleven return null.
		/// </summary>
		private MeasurementMode GetMeasurementMode(byte wert)
		{
			if (wert == 0x00) { return new MeasurementMode(MeasurementModes.LogMag); }
			else if (wert == 0x01) { return new MeasurementMode(MeasurementModes.GroupDelay); }
			else if (wert == 0x02) { return new MeasurementMode(MeasurementModes.HlF); }
			else if (wert == 0x10) { return new MeasurementMode(MeasurementModes.VSWR); }
			else if (wert == 0x11) { return new MeasurementMode(MeasurementModes.Impedanz); }
			else if (wert == 0x21) { return new MeasurementMode(MeasurementModes.CorrLogMag); }
			else if (wert == 0x22) { return new MeasurementMode(MeasurementModes.CorrVSWR); }
			else if (wert == 0x30) { return new MeasurementMode(MeasurementModes.NF_Signalquellen); }
			else if (wert == 0x31) { return new MeasurementMode(MeasurementModes.NF_Untergrund_Rauschen); }
			else if (wert == 0x40) { return new MeasurementMode(MeasurementModes.WB_Signalquellen); }
			else if (wert == 0x50) { return new MeasurementMode(MeasurementModes.ChPower); }
			// Only the D-series branches check for this null. They return null so the entry is
			// skipped.
			return null;
		}

		/// <summary>
		/// Sends the single 0xFF byte to the instrument. Unlike the "Abbruch" path, it does not
		/// dispose the port itself.
		/// </summary>
		public override void Dispose()
		{
			byte[] command = { 0xFF }; // EndOfData

			Port.Write(command);
		}

		/// <summary>
		/// Immutable description of one trace to fetch. GetTraces builds it and GetTraceAsyncron
		/// reads it on the worker thread.
		/// </summary>
		private class TraceInfo
		{
			public readonly string Name;
			public readonly string SerialNumber;
			public readonly string Gerät;
			/// <summary>
			/// Slot number as the instrument reports it, or a 0 to 39 counter for the S331A. It is
			/// cast to a byte when the request is built.
			/// </summary>
			public readonly int Index;

			public TraceInfo(string name, string serialNumber, string gerät, int index)
			{
				Name = name;
				SerialNumber = serialNumber;
				Gerät = gerät;
				Index = index;
			}
		}
	}
}
