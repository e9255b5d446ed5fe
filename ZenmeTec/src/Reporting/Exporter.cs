/*
 * Exports glazing analysis results from a Revit document, either as CSV files on local disk or as
 * a JSON model posted to a web report service. Export picks the path from the ExportType given at
 * construction, and it is meant to run inside the BackgroundWorker exposed by Worker, whose
 * progress and cancellation flags every stage reads. The CSV path writes window, curtain wall and
 * per-host panel files in sequence. The HTML path builds a File model through CreateModel and
 * posts it. The server reply goes through Feedback, which raises ResponseReceived and so reaches
 * HandleResponse.
 */
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Net.Http;

using NLog;

using ZenmeTec.Utils;
using AppSettings = ZenmeTec.Utils.AppSettings;
using ZenmeTec.Model;
using static ZenmeTec.Model.Constants;
using ZenmeTec.ViewModels;
using ZenmeTec.Persistance;

using DorneVex.Objects.SnapshotsObjects;
using DorneVex.Communication;
using DorneVex.UserControls;
using DorneVex.Enums;
using DorneVex.Utils;
using ZenmeTec.Reporting.Models;
using System.Linq;
using System.Diagnostics;

using IoDirectory = System.IO.Directory;
using IoPath = System.IO.Path;
using Data = ZenmeTec.Reporting.Models.Data;


namespace ZenmeTec.Reporting
{
	/// <summary>
	/// Each instance holds one worker and one export type, and the document last passed to Export.
	/// </summary>
	class Exporter
	{
		/// <summary>
		/// Created in the constructor with progress reporting and cancellation enabled; every
		/// export stage reports percentages to it and polls CancellationPending on it.
		/// </summary>
		BackgroundWorker _worker;
		/// <summary>
		/// Set by Export before dispatch, because CreateModel reads the path, project details and
		/// energy settings from it.
		/// </summary>
		Document _document;
		/// <summary>
		/// Only assigned on the CSV path; nothing in this class reads it afterwards.
		/// </summary>
		string _fileName;
		private delegate void ReportResponse(SnapshotResponseObject response);
		/// <summary>
		/// Subscribed to HandleResponse in the constructor, so a parsed server reply is shown to
		/// the user as soon as Feedback raises it.
		/// </summary>
		private event ReportResponse ResponseReceived;
		ExportType _exportType;

		public Exporter(ExportType exportType)
		{
			_worker = new BackgroundWorker();
			_worker.WorkerReportsProgress = true;
			_worker.WorkerSupportsCancellation = true;
			_exportType = exportType;
			// Without this subscription Feedback would still log the reply, but the user would get
			// no success dialog and no report page would open.
			ResponseReceived += new ReportResponse(HandleResponse);
		}

		public BackgroundWorker Worker
		{
			get { return _worker; }
		}

		/// <summary>
		/// Export types other than Csv and Html fall through the switch and do nothing.
		/// </summary>
		public void Export(DoWorkEventArgs e, MainWindowVM vm, Logger log, Document document)
		{
			_document = document;
			
			switch (_exportType)
			{
				case ExportType.Csv:
					ExportToCSV(e, vm, log);
					break;
				case ExportType.Html:
					ExportToHTML(e, vm, log);
					break;
			}
		}

		private void ExportToHTML(DoWorkEventArgs e, MainWindowVM vm, Logger log)
		{
			try
			{
				// A null token means no signed-in session, so the method stops before building the
				// model or calling the service.
				string fpToken = DorneVex.Utils.FPToken.Instance.GetToken;
				if (fpToken == null)
				{
					log.Error("User was not signed in. Returning...");
					DorneVex.UserControls.CustomMessageBox.Show(
						"Please sign in to ElroRia for Revit to export HTML Reports",
						"User not signed in",
						DorneVex.Enums.CustomMessageBoxTypeEnum.Error
					);
					return;
				}

				// CreateModel returns null only when it sees cancellation, so a null here is
				// reported as a cancelled export rather than as a failure.
				File file = CreateModel(e, vm, log);

				// Check if file model created successfully
				if (file == null)
				{
					CustomMessageBox.Show("HTML Report export cancelled.",
						"Report export cancelled",
						CustomMessageBoxTypeEnum.Success
					);
					return;
				}

				// Serialize file object
				var serialized = Newtonsoft.Json.JsonConvert.SerializeObject(file);

				// Make report API call
				DorneVex.Communication.EndPoints endpoints = new DorneVex.Communication.EndPoints();

				// The POST is blocked on with GetAwaiter().GetResult(), which keeps this call
				// synchronous on the worker thread. The token goes in the authorization header
				// exactly as it was obtained, with no scheme prefix added.
				using (var client = new HttpClient())
				{
					client.DefaultRequestHeaders.Add("authorization", fpToken);

					Feedback(
						client.PostAsync(
							endpoints.URL_TORNEVIO_SNAPSHOT,
							new StringContent(serialized, Encoding.UTF8, "application/json")).GetAwaiter().GetResult(),
							log);
				}
			}
			catch (System.Exception ex)
			{
				// Any failure in serializing, connecting or posting lands here and is shown as a
				// generic export failure dialog.
				log.Error(ex);
				CustomMessageBox.Show("There was a problem exporting the HTML report",
					"Report export failed",
					CustomMessageBoxTypeEnum.Error);
			}
		}

		private void ExportToCSV(DoWorkEventArgs e, MainWindowVM vm, Logger log)
		{
			// Every CSV for one run goes into a new folder under LocalApplicationData. The folder
			// is named from the model name and the current file time, so repeated exports never
			// overwrite each other.
			_fileName = vm.GetFileName();

			int progress = 0;
			string destDirName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			DateTime localDate = DateTime.Now;
			string destInnerDirName = @"\ElroRia\" + Constants.ModelName + "-" + localDate.ToFileTime();
			IoDirectory.CreateDirectory(destDirName + destInnerDirName);

			List<GAWindow> windows = new List<GAWindow>();
			int counter = 1;

			// Stage 0 of 5: each window is built and its overall U-values are persisted before any
			// row is written, and the built units are collected for grouping.
			if (vm.Windows.Count > 0)
			{
				CsvExport csvExport = new CsvExport(",", true);

				for (int i = 0; i < vm.Windows.Count; i++)
				{
					GAWindow window = vm.GetGlazedUnitFromWindow(i);
					windows.Add(window);

					PersistenceUtils.SaveOverallUValues(Constants.ModelName, window, log);

					// Progress is only reported on every fifth window. With 20 windows it is
					// reported at i = 0, 5, 10 and 15, with counter 1 to 4, giving 1, 2, 3 and 4
					// percent.
					if (i % 5 == 0)
					{
						progress = GetProgress(counter++, vm.Windows.Count, 0, 5);
						_worker.ReportProgress(progress);
					}

					// Cancellation is checked after each window, and an early return leaves the
					// folder created but skips setting vm.ExportPath.
					if (_worker.CancellationPending)
					{
						e.Cancel = true;
						return;
					}
				}

				// Grouping on orientation number plus family symbol name keeps units of the same
				// type and facing next to each other in the CSV.
				var windowGroups = windows.GroupBy(
					w => new
					{
						w.Orientation.Number,
						w.FamilySymbolName
					}
					);

				counter = 0;
				foreach (var windowGroup in windowGroups)
				{

					// Each unit writes one summary row followed by one row per component face, so
					// material rows sit directly under their unit.
					foreach (GAWindow unit in windowGroup)
					{
						csvExport.AddRow();
						csvExport["Revit Id"] = unit.Id;
						csvExport["Glazed Unit Type"] = unit.GlazingUnitType;
						csvExport["Orientation"] = unit.Orientation.Name;
						csvExport["Family Symbol Name"] = unit.FamilySymbolName;
						csvExport["Family Instance Name"] = unit.InstanceName;

						if (FPConvert.IsMetric)
						{
							csvExport["Opening Area (m²)"] = unit.OpeningArea;
							csvExport["Total Exposed Area (m²)"] = unit.TotalExposedArea;
						}
						else
						{
							csvExport["Opening Area (ft²)"] = unit.OpeningArea_Imperial;
							csvExport["Total Exposed Area (ft²)"] = unit.TotalExposedArea_Imperial;
						}

						csvExport["Percentage Frame (%)"] = unit.TotalPercentageFrame;
						// A zero overall U-value leaves the U-value columns out of that row; in
						// imperial mode it also leaves the R-value column out.
						if (unit.OverallUValue != 0)
						{
							if (FPConvert.IsMetric)
							{
								csvExport["Overall U-Value (W/m² K)"] = unit.OverallUValue;
							}
							else
							{
								csvExport["Overall U-Factor (BTU/hr ft² F)"] = unit.OverallUValue_Imperial;
								csvExport["Overall R-Value (ft² F/hr / BTU)"] = unit.OverallRValue_Imperial;
							}
						}

						AddSHGandVLT(csvExport, unit);

						foreach (LayeredFace face in unit.Components)
						{
							csvExport.AddRow();
							csvExport["Material Name"] = face.MaterialName;
							if (FPConvert.IsMetric)
							{
								csvExport["Exposed Area (m²)"] = face.ExposedArea;
							}
							else
							{
								csvExport["Exposed Area (ft²)"] = face.ExposedArea_Square_Ft;
							}
						}

						// Stage 1 of 5 reports on every unit. For example, counter 10 of 40
						// windows gives 10/40*100/5 + 20 = 25.
						progress = GetProgress(counter++, vm.Windows.Count, 1, 5);
						_worker.ReportProgress(progress);
					}
				}

				csvExport.ExportToFile(destDirName + destInnerDirName + "\\Windows.csv");
			}

			// Only curtain walls that have an entry in CurtainWallUnitMap are exported. The map is
			// keyed by the wall id's integer value.
			if (vm.CurtainWallUnitMap.Count > 0)
			{
				CsvExport csvExport = new CsvExport(",", true);
				List<GACurtainWall> curtainWalls = new List<GACurtainWall>();

				foreach (GACurtainWall curtainWall in vm.CurtainWalls)
				{
					if (vm.CurtainWallUnitMap.ContainsKey(curtainWall.WallId.IntegerValue))
					{
						curtainWalls.Add(curtainWall);
					}
				}

				// The anonymous key wraps the Orientation object itself, so grouping depends on
				// that object's own equality rather than on its name.
				var curtainWallsByOrientation = curtainWalls.GroupBy(
					cw => new
					{
						cw.Orientation
					}
					);

				counter = 1;
				foreach (var orientationGroup in curtainWallsByOrientation)
				{
					foreach (GACurtainWall unit in orientationGroup)
					{
						csvExport.AddRow();
						csvExport["Revit Id"] = unit.WallId;
						csvExport["Curtain Wall Type"] = unit.Type;
						csvExport["Orientation"] = unit.Orientation.Name;
						csvExport["Family Instance Name"] = unit.Name;

						if (FPConvert.IsMetric)
						{
							csvExport["Total Area (m²)"] = unit.Area;
						}
						else
						{
							csvExport["Total Area (ft²)"] = unit.Area_Imperial;
						}

						if (vm.CurtainWallUnitMap.ContainsKey(unit.WallId.IntegerValue))
						{
							GACurtainWallUnit cwUnit = vm.CurtainWallUnitMap[unit.WallId.IntegerValue];

							if (FPConvert.IsMetric)
							{
								csvExport["Assembly U-Value (W/m² K)"] = cwUnit.OverallUValue;
							}
							else
							{
								csvExport["Assembly U-Factor (BTU/hr ft² F)"] = cwUnit.OverallUValue_Imperial;
								csvExport["Assembly R-Value (ft² F/hr F/ BTU)"] = cwUnit.OverallRValue_Imperial;
							}

							csvExport["Percentage Vision Glazed (%)"] = cwUnit.PercentageVisionGlazing;

							if (FPConvert.IsMetric)
							{
								csvExport["Glazed Vision Area (m²)"] = cwUnit.GlazedArea;
							}
							else
							{
								csvExport["Glazed Vision Area (ft²)"] = cwUnit.GlazedArea_Imperial;
							}

							csvExport["Percentage Frame (%)"] = cwUnit.PercentageFrame;
						}

						// Panel rows and sub-panel rows follow their curtain wall row, with each
						// sub panel right under its parent panel.
						if (unit.Panels.Count > 0)
						{
							foreach (GACurtainPanel panel in unit.Panels)
							{
								csvExport.AddRow();
								csvExport["Panel Id"] = panel.PanelId;
								csvExport["Panel Family Name"] = panel.FamilySymbolName;

								if (panel.HasSubPanels)
								{
									foreach (GASubPanel subPanel in panel.SubPanels)
									{
										csvExport.AddRow();
										csvExport["Sub Panel Id"] = subPanel.SubPanelId;
										csvExport["Sub Panel Family Name"] = subPanel.FamilySymbolName;
									}
								}
							}
						}

						// Stage 2 of 5. Progress is reported and cancellation polled only when the
						// rounded percentage is a multiple of 5, so some walls pass without
						// either.
						progress = GetProgress(counter++, vm.CurtainWalls.Count, 2, 5);

						if (progress % 5 == 0)
						{
							_worker.ReportProgress(progress);

							if (_worker.CancellationPending)
							{
								e.Cancel = true;
								return;
							}
						}
					}
				}

				csvExport.ExportToFile(destDirName + destInnerDirName + "\\Curtain Walls.csv");

				// This second pass enumerates curtainWallsByOrientation again. Because GroupBy is
				// deferred, the grouping is recomputed over the same filtered list.
				List<GAWindow> panelGlazingUnits = new List<GAWindow>();

				counter = 0;
				foreach (var orientationGroup in curtainWallsByOrientation)
				{
					foreach (GACurtainWall unit in orientationGroup)
					{
						foreach (GACurtainPanel panel in unit.Panels)
						{
							// A panel with sub panels adds its own glazing unit first and then
							// each child unit, so children follow their parent in
							// panelGlazingUnits.
							if (panel.HasSubPanels)
							{
								GAWindow glazingUnit = vm.GetGlazedUnitFromCurtainWallPanel(panel);

								List<GAWindow> subPanelUnits = new List<GAWindow>();

								foreach (GAWindow subPanelUnit in glazingUnit.ChildUnits)
								{
									subPanelUnits.Add(subPanelUnit);

									if (_worker.CancellationPending)
									{
										e.Cancel = true;
										return;
									}

									progress = GetProgress(counter++, panelGlazingUnits.Count, 3, 5);
									if (progress % 5 == 0)
									{
										_worker.ReportProgress(progress);
									}
								}

								// Check orienation, can be NaN when SubPanel potential panels.
								if (double.IsNaN(glazingUnit.Orientation.Angle))
								{
									glazingUnit.Orientation = unit.Orientation;
								}

								panelGlazingUnits.Add(glazingUnit);

								PersistenceUtils.SaveOverallUValues(Constants.ModelName, glazingUnit, log);

								foreach (GAWindow subPanelUnit in subPanelUnits)
								{
									panelGlazingUnits.Add(subPanelUnit);
								}
							}
							else
							{
								GAWindow glazedUnit = vm.GetGlazedUnitFromCurtainWallPanel(panel);
								panelGlazingUnits.Add(glazedUnit);

								PersistenceUtils.SaveOverallUValues(Constants.ModelName, glazedUnit, log);

								progress = GetProgress(counter++, panelGlazingUnits.Count, 3, 5);
								if (progress % 5 == 0)
								{
									_worker.ReportProgress(progress);
								}
							}

							if (_worker.CancellationPending)
							{
								e.Cancel = true;
								return;
							}
						}
					}
				}

				// The units are grouped by HostId, and each host curtain wall gets its own panels
				// CSV.
				var curtainWallGlazedGroups = panelGlazingUnits.GroupBy(
						cw => new
						{
							cw.HostId
						}
					);

				counter = 1;
				foreach (var group in curtainWallGlazedGroups)
				{
					CsvExport csvPanelExport = new CsvExport(",", true);
					// Every HostId is expected to match a WallId in vm.CurtainWalls. The first
					// match supplies the header row for that file.
					GACurtainWall hostCurtainWall = vm.CurtainWalls.Where(id => id.WallId == group.Key.HostId).First();

					// The first row of each panel file describes the host wall; the unit, zone and
					// material rows follow it.
					csvPanelExport.AddRow();
					csvPanelExport["Host CW Id"] = hostCurtainWall.WallId;
					csvPanelExport["Orientation"] = hostCurtainWall.Orientation.Name;
					csvPanelExport["Function"] = hostCurtainWall.Function.ToString();

					if (FPConvert.IsMetric)
					{
						csvPanelExport["Total Area (m²)"] = hostCurtainWall.Area;
					}
					else
					{
						csvPanelExport["Total Area (ft²)"] = hostCurtainWall.Area_Imperial;
					}

					if (vm.CurtainWallUnitMap.ContainsKey(hostCurtainWall.WallId.IntegerValue))
					{
						GACurtainWallUnit cwUnit = vm.CurtainWallUnitMap[hostCurtainWall.WallId.IntegerValue];

						if (FPConvert.IsMetric)
						{
							csvPanelExport["Curtain Wall U-Factor (W/m² K)"] = cwUnit.OverallUValue;
						}
						else
						{
							csvPanelExport["Curtain Wall U-Factor (BTU/hr ft² F)"] = cwUnit.OverallUValue_Imperial;
							csvPanelExport["Curtain Wall R-Value (ft² F/hr / BTU)"] = cwUnit.OverallRValue_Imperial;
						}

						csvPanelExport["Percentage Vision Glazed (%)"] = cwUnit.PercentageVisionGlazing;
						csvPanelExport["Percentage Frame (%)"] = cwUnit.PercentageFrame;
					}

					foreach (GAWindow unit in group)
					{
						csvPanelExport.AddRow();
						csvPanelExport["Revit Id"] = unit.Id;
						csvPanelExport["Glazed Unit Type"] = unit.GlazingUnitType;
						csvPanelExport["Family Symbol Name"] = unit.FamilySymbolName;
						csvPanelExport["Family Instance Name"] = unit.InstanceName;

						if (FPConvert.IsMetric)
						{
							csvPanelExport["Opening Area (m²)"] = unit.OpeningArea;
							csvPanelExport["Total Exposed Area (m²)"] = unit.TotalExposedArea;
							csvPanelExport["Total Glazed Vision Area (m²)"] = unit.GetVisionGlazingArea();
						}
						else
						{
							csvPanelExport["Opening Area (ft²)"] = unit.OpeningArea_Imperial;
							csvPanelExport["Total Exposed Area (ft²)"] = unit.TotalExposedArea_Imperial;
							csvPanelExport["Total Glazed Vision Area (ft²)"] = FPConvert.SquareMetersToSquareFeet(unit.GetVisionGlazingArea());
						}

						csvPanelExport["Assembly Percentage Frame (%)"] = unit.TotalPercentageFrame;
						csvPanelExport["Assembly Percentage Glazed Vision (%)"] = unit.GetPercentageVisionGlazing();

						// A NaN or non-positive U-value leaves all three assembly thermal columns
						// empty. Otherwise the metric and imperial values are both written
						// whatever the unit setting.
						if (!double.IsNaN(unit.OverallUValue) && unit.OverallUValue > 0)
						{
							csvPanelExport["Assembly U-Value (W/m² K)"] = unit.OverallUValue;
							csvPanelExport["Assembly U-Factor (BTU/hr ft² F)"] = unit.OverallUValue_Imperial;
							csvPanelExport["Assembly R-Value (ft² F/hr / BTU)"] = unit.OverallRValue_Imperial;
						}

						AddSHGandVLT(csvPanelExport, unit);

						// Zone overview rows are each followed by their performance zone rows.
						// Overview areas are written in both units.
						foreach (var zoneOverview in unit.Zones)
						{
							csvPanelExport.AddRow();
							csvPanelExport["Zone Overview"] = zoneOverview.Name;
							csvPanelExport["Overview Area (ft²)"] = zoneOverview.Area_Imperial;
							csvPanelExport["Overview Area (m²)"] = zoneOverview.Area;

							foreach (var zone in zoneOverview.Zones)
							{
								csvPanelExport.AddRow();
								csvPanelExport["Performance Zone"] = zone.Name;

								if (FPConvert.IsMetric)
								{
									// In metric mode the calculation basis decides the columns.
									// The default basis writes centre- and edge-of-panel areas
									// with boundary U-factors per side. Any other basis writes the
									// zone area, the COP U-value and a psi value for each of the
									// four sides.
									if (AppSettings.FPOptionsBase<AppSettings.GAOptions>.Instance.Options.CalculationBasis == GAOptionsModel.Default)
									{
										csvPanelExport["Zone Area (m²)"] = zone.Area;
										csvPanelExport["Zone COP Area (m²)"] = zone.AreaCOP;
										csvPanelExport["Zone COP U-Value (W/m² K)"] = zone.U_ValueCOP;
										csvPanelExport["Zone EOP Area (m²)"] = zone.AreaEOP;
										csvPanelExport["Zone Top Boundary U-Factor (W/m² K)"] = zone.Boundary_Top.EdgeOfBoundary_UV_Internal;
										csvPanelExport["Zone Top Boundary Area (m²)"] = zone.EOPArea_Top;
										csvPanelExport["Zone Left Boundary U-Factor (W/m² K)"] = zone.Boundary_Left.EdgeOfBoundary_UV_Internal;
										csvPanelExport["Zone Left Boundary Area (m²)"] = zone.EOPArea_Left;
										csvPanelExport["Zone Right Boundary U-Factor (W/m² K)"] = zone.Boundary_Right.EdgeOfBoundary_UV_Internal;
										csvPanelExport["Zone Right Boundary Area (m²)"] = zone.EOPArea_Right;
										csvPanelExport["Zone Bottom Boundary U-Factor (W/m² K)"] = zone.Boundary_Bottom.EdgeOfBoundary_UV_Internal;
										csvPanelExport["Zone Bottom Boundary Area (m²)"] = zone.EOPArea_Bottom;
									}
									else
									{
										csvPanelExport["Zone Area (m²)"] = zone.Area;
										csvPanelExport["Zone COP U-Value (W/m² K)"] = zone.U_ValueCOP;
										csvPanelExport["Zone Side 1 psi value (W/mK)"] = zone.Boundary_Top.PsiValue;
										csvPanelExport["Zone Side 2 psi value (W/mK)"] = zone.Boundary_Left.PsiValue;
										csvPanelExport["Zone Side 3 psi value (W/mK)"] = zone.Boundary_Right.PsiValue;
										csvPanelExport["Zone Side 4 psi value (W/mK)"] = zone.Boundary_Bottom.PsiValue;
									}
								}
								else
								{
									csvPanelExport["Zone Area (ft²)"] = zone.Area_Imperial;
									csvPanelExport["Zone COP Area (ft²)"] = zone.AreaCOP_Imperial;
									csvPanelExport["Zone COP U-Factor (BTU/hr ft² F)"] = zone.U_ValueCOP_Imperial;
									csvPanelExport["Zone EOP Area (ft²)"] = zone.AreaEOP_Imperial;
									csvPanelExport["Zone Top Boundary U-Factor (BTU/hr ft² F)"] = zone.Boundary_Top.EdgeOfBoundary_UV_Internal_Imperial;
									csvPanelExport["Zone Top Boundary Area (ft²)"] = zone.EOPArea_Top_Imperial;
									csvPanelExport["Zone Left Boundary U-Factor (BTU/hr ft² F)"] = zone.Boundary_Left.EdgeOfBoundary_UV_Internal_Imperial;
									csvPanelExport["Zone Left Boundary Area (ft²)"] = zone.EOPArea_Left_Imperial;
									csvPanelExport["Zone Right Boundary U-Factor (BTU/hr ft² F)"] = zone.Boundary_Right.EdgeOfBoundary_UV_Internal_Imperial;
									csvPanelExport["Zone Right Boundary Area (ft²)"] = zone.EOPArea_Right_Imperial;
									csvPanelExport["Zone Bottom Boundary U-Factor (BTU/hr ft² F)"] = zone.Boundary_Bottom.EdgeOfBoundary_UV_Internal_Imperial;
									csvPanelExport["Zone Bottom Boundary Area (ft²)"] = zone.EOPArea_Bottom_Imperial;
								}
							}
						}

						if (unit.Components != null)
						{
							// Component faces are grouped by panel id, so each panel's materials
							// appear under one Panel Revit Id row.
							var glazedLayersGroup = unit.Components.GroupBy(
								g => new { g.PanelId }
							);

							foreach (var unitGrp in glazedLayersGroup)
							{
								csvPanelExport.AddRow();
								csvPanelExport["Panel Revit Id"] = unitGrp.Key.PanelId.IntegerValue;

								foreach (LayeredFace face in unitGrp)
								{
									csvPanelExport.AddRow();
									csvPanelExport["Material Name"] = face.MaterialName;
									csvPanelExport["Exposed Area (ft²)"] = face.ExposedArea_Square_Ft;
									csvPanelExport["Exposed Area (m²)"] = face.ExposedArea;
								}
							}
						}

						// Stage 4 of 5, reported only when the rounded percentage is a multiple of
						// 5.
						progress = GetProgress(counter++, panelGlazingUnits.Count, 4, 5);
						if (progress % 5 == 0)
						{
							_worker.ReportProgress(progress);
						}

					}

					try
					{
						csvPanelExport.ExportToFile(destDirName + destInnerDirName + "\\Curtain Wall Panels " + group.Key.HostId.IntegerValue.ToString() + ".csv");
					}
					catch (Exception ex)
					{
						// The error is logged with its stack trace and then rethrown, which aborts
						// the remaining host files.
						log.Error(ex.Message + ",    " + ex.StackTrace);
						throw ex;
					}
				}
			}

			// ExportPath is set only when every stage finished without cancellation.
			vm.ExportPath = destDirName + destInnerDirName;
		}

		/// <summary>
		/// Reads the service reply body. A body containing "errors" is logged, but deserialization
		/// is still attempted. A parse failure or a missing body shows the online-report error
		/// dialog instead of raising ResponseReceived.
		/// </summary>
		private async void Feedback(HttpResponseMessage response, Logger log)
		{
			try
			{
				var data = await response.Content.ReadAsStringAsync();
				if (data.Contains("errors"))
				{
					log.Error("Report feedback error: " + data);
				}

				var dataObject = Newtonsoft.Json.JsonConvert.DeserializeObject<SnapshotResponseObject>(data);

				// The log line reads name, date and _id from the parsed object. A null result
				// would throw here and fall into the catch below.
				log.Info($"Report {dataObject.name} created: , date: {dataObject.date}, id: {dataObject._id}");

				// Invoke the event after reveiving the response
				ResponseReceived?.Invoke(dataObject);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				CustomMessageBox.Show("There was a problem creating the online report",
					"Online Report Not Created",
					CustomMessageBoxTypeEnum.Error);
			}
		}

		/// <summary>
		/// A null or empty _id means the service did not create a report, so the user sees an error
		/// dialog and nothing is opened.
		/// </summary>
		private void HandleResponse(SnapshotResponseObject response)
		{
			if (response._id == null || response._id.Equals(string.Empty))
			{
				CustomMessageBox.Show("There was a problem creating the online report",
					"Online Report Not Created",
					CustomMessageBoxTypeEnum.Error);
				return;
			}

			CustomMessageBox.Show($"Created online report {response.name}",
					"Online Report Created",
					CustomMessageBoxTypeEnum.Success);

			// The report address is the base URL followed by the returned id.
			string url = EndPoints.REPORT_BASE_URL + response._id;

			try
			{
				// UseShellExecute hands the URL to the system's default handler. Any failure to
				// launch is ignored, because the success dialog has already been shown.
				Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Create file model
		/// </summary>
		private File CreateModel(DoWorkEventArgs e, MainWindowVM vm, Logger log)
		{
			// Progress stays below 20 percent until the window and curtain wall stages begin,
			// which use stages 2 and 3 of 4, that is 50 to 100 percent.
			const int maxReportProgress = 20;
			int progress = 0;
			// The file name without its directory is used both as file_name and as the start of
			// the report name.
			string fileName = IoPath.GetFileName(_document.PathName);

			// Get project details
			ProjectDetailsSnapshotsObject project_details = File.GetProjectDetails(_document, 0, FPConvert.IsMetric);
			_worker.ReportProgress(10);

			if (_worker.CancellationPending)
			{
				e.Cancel = true;
				return null;
			}

			// Get building manager
			BuildingManagerSnapshotsObject building_manager = new BuildingManagerSnapshotsObject()
			{
				time = new int[] { 7, 17 },
				days = new List<bool> { true, true, true, true, true, false, false },
				months = new int[] { 0, 11 },
				terrain_type = 0,
				maintenance_factor = 0.92,
				building_use = EnergyDataSettings.GetFromDocument(_document).BuildingType.ToString()
			};
			_worker.ReportProgress(maxReportProgress);

			if (_worker.CancellationPending)
			{
				e.Cancel = true;
				return null;
			}

			// Get data
			Data data = new Data();
			List<GAWindow> windows = new List<GAWindow>();

			int counter = 0;
			if (vm.Windows.Count > 0)
			{
				// Every window is built and its U-values persisted before grouping, as on the CSV
				// path.
				for (int i = 0; i < vm.Windows.Count; i++)
				{
					GAWindow unit = vm.GetGlazedUnitFromWindow(i);
					windows.Add(unit);

					PersistenceUtils.SaveOverallUValues(Constants.ModelName, unit, log);
				}

				// This total over all windows is the denominator for each assembly's area ratio.
				double windowCategoryTotalArea = windows.Sum(a => a.OpeningArea);
				var windowsByOrientation = windows.GroupBy(
					w => new
					{
						Orientation = w.Orientation.ShortString,
						// We split the assemblies by also instance name
						// as we found some scenarios where the glazing unit was the same
						// but with different instance names
						InstanceName = w.InstanceName
					}
					);

				counter = 1;
				// Each orientation and instance-name group becomes one GlazingAssembly, filed
				// under its orientation's short string.
				foreach (var grp in windowsByOrientation)
				{
					GlazingAssembly assembly = GetAssemblyFromOrientationGroup(grp, windowCategoryTotalArea);

					AddAssemblyToData(data, assembly, grp.Key.Orientation);

					// Stage 2 of 4. For example, the 3rd of 6 groups gives 3/6*100/4 + 50 = 62.5,
					// which rounds to 62.
					progress = GetProgress(counter++, windowsByOrientation.Count(), 2, 4);
					_worker.ReportProgress(progress);

					if (_worker.CancellationPending)
					{
						e.Cancel = true;
						return null;
					}
				}
			}

			if (vm.CurtainWallUnitMap.Count > 0)
			{
				List<GACurtainWall> curtainWalls = new List<GACurtainWall>();
				// Here walls are matched to the map by cw.Id rather than by WallId.
				curtainWalls.AddRange(vm.CurtainWalls.Where(cw => vm.CurtainWallUnitMap.ContainsKey(cw.Id)));

				var curtainWallsByOrientation = curtainWalls.GroupBy(
					cw => new
					{
						Orientation = cw.Orientation.ShortString
					}
					);

				counter = 1;
				foreach (var grp in curtainWallsByOrientation)
				{
					List<GAWindow> panelGlazingUnits = new List<GAWindow>();

					foreach (GACurtainWall unit in grp)
					{
						foreach (GACurtainPanel panel in unit.Panels)
						{
							GAWindow glazedUnit = vm.GetGlazedUnitFromCurtainWallPanel(panel);

							panelGlazingUnits.Add(glazedUnit);

							PersistenceUtils.SaveOverallUValues(Constants.ModelName, glazedUnit, log);
						}
					}

					// Unlike windows, curtain wall area ratios are measured against the panel
					// total of this orientation only.
					double panelGlazingUnitTotalArea = panelGlazingUnits.Sum(a => a.OpeningArea);
					var groupedCurtainWallGlazingUnitsByInstanceName = panelGlazingUnits.GroupBy(
						p => new
						{
							p.InstanceName
						}
						);

					foreach (var group in groupedCurtainWallGlazingUnitsByInstanceName)
					{
						GlazingAssembly assembly = GetAssemblyFromOrientationGroup(group, panelGlazingUnitTotalArea);

						// Curtain wall assemblies go into the same orientation buckets as the
						// window assemblies, keyed by the outer group's orientation.
						AddAssemblyToData(data, assembly, grp.Key.Orientation);
					}

					progress = GetProgress(counter++, curtainWallsByOrientation.Count(), 3, 4);
					_worker.ReportProgress(progress);

					if (_worker.CancellationPending)
					{
						e.Cancel = true;
						return null;
					}
				}
			}

			// This total is computed only once every assembly has been added, so it covers windows
			// and curtain walls together.
			foreach (AssembliesByOrientation aso in data.assemblies_by_orientation)
			{
				aso.total_areas_of_assemblies = aso.assemblies.Sum(i => i.total_area);
			}

			File model = new File()
			{
				name = fileName + " " + DateTime.Now.ToFileTime().ToString(),
				file_name = fileName,
				file_id = _document.ProjectInformation.UniqueId,
				project_details = project_details,
				building_manager = building_manager,
				data = data,
				analysis_type = File.GLAZING_APP
			};

			return model;
		}

		/// <summary>
		/// Appends the assembly to the existing bucket for this orientation, or creates the bucket
		/// when none exists, so each orientation string appears at most once.
		/// </summary>
		private void AddAssemblyToData(Data data, GlazingAssembly assembly, string orientation)
		{
			if (data.assemblies_by_orientation.Any(a => a.orientation == orientation))
			{
				data.assemblies_by_orientation.Where(i => i.orientation == orientation).First()
					.assemblies.Add(assembly);
			}
			else
			{
				AssembliesByOrientation assembliesByOrientation = new AssembliesByOrientation();
				assembliesByOrientation.orientation = orientation;
				assembliesByOrientation.assemblies.Add(assembly);
				data.assemblies_by_orientation.Add(assembliesByOrientation);
			}
		}

		/// <summary>
		/// Builds one assembly from a group. Type and name come from the first member; area is the
		/// rounded sum of opening areas. The ratio is that area as a percentage of
		/// categoryTotalArea, capped at 100, so 12.5 of 50 gives 25. U-factor, SHGC and VLT are
		/// plain averages over the members, not area-weighted, and R-value is 1 divided by the
		/// rounded U-factor.
		/// </summary>
		private GlazingAssembly GetAssemblyFromOrientationGroup(IGrouping<object, GAWindow> grp, double categoryTotalArea)
		{
			string glazing_unit_type = grp.First().GlazingUnitType;
			string name = grp.First().InstanceName;
			double area = Math.Round(grp.Sum(i => i.OpeningArea), 2);
			double area_rat = Math.Round((area / categoryTotalArea) * 100, 2);
			area_rat = area_rat > 100 ? 100 : area_rat;
			double u_factor = Math.Round(grp.Average(i => i.OverallUValue), 2);
			double r_value = Math.Round(1 / u_factor, 2);
			double shgc = Math.Round(grp.Average(i => i.SHGC_WeightedAve), 2);
			double vlt = Math.Round(grp.Average(i => i.VLT_WeightedAve), 2);

			return new GlazingAssembly(glazing_unit_type, name, area, area_rat, u_factor, r_value, shgc, vlt);
		}

		// Utils

		/// <summary>
		/// Return the float percent progress of the export.
		/// Includes stage so progress can be adjusted depending on stage of export.
		/// </summary>
		internal int GetProgress(double count, double total, double stage, double numStages)
		{
			// Each stage covers 100/numStages percent, starting at stage/numStages*100. For
			// example, count 3 of total 10 in stage 1 of 5 gives 6 + 20 = 26.
			return (int)Math.Round((count / total * 100 / numStages) + (stage / numStages * 100), 0);
		}

		/// <summary>
		/// Only positive values are written, so a zero override or average leaves its column empty
		/// for that row.
		/// </summary>
		private static void AddSHGandVLT(CsvExport csvExport, GAWindow unit)
		{
			if (unit.SHGC > 0)
			{
				csvExport["SHGC Override"] = unit.SHGC;
			}
			if (unit.SHGC_WeightedAve > 0)
			{
				csvExport["SHGC Average"] = unit.SHGC_WeightedAve;
			}
			if (unit.VLT > 0)
			{
				csvExport["VLT Override"] = unit.VLT;
			}
			if (unit.VLT_WeightedAve > 0)
			{
				csvExport["VLT Average"] = unit.VLT_WeightedAve;
			}
		}
	}
}
