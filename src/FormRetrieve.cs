/*
 * Downloads vulnerability entries, alerts and product lists into the local database and reports
 * each outcome to callers as a (return code, message, function code) tuple.
 * StartUpRetrieveAndReretrieve, GroupStoreRetrieve and SystemFileImportRetrieve each stamp a start
 * time, run the Retrieve* steps in a fixed order, and call SetRetrievedTime only after every step
 * succeeds. SetRetrievedTime moves the old last_time into time_before_last. Each Retrieve* step
 * fills schema-only copies from GetDataTable, passes them to the download classes with the proxy
 * handler and version, and writes the result through mainForm's data layer. Failures travel as
 * exceptions whose Data holds returnCode and functionCode, and the entry points turn these into
 * tuples. The stored times also set the windows that GetNewUpdateStateVul and
 * GetNewUpdateStateAlert use to label items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml;

namespace mjcheck4
{
    /// <summary>
    /// Although this subclasses Form, all of its work is done by the public methods.
    /// InitializeComponent only sets the window size, border style and icon.
    /// </summary>
    public class FormRetrieve : Form
    {
        /// <summary>
        /// All database reads and writes in this class go through mainForm.getClassData(), so every
        /// method here depends on this reference.
        /// </summary>
        private MainForm mainForm;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The form has to be built with the MainForm whose data layer the retrieval methods read
        /// and write.
        /// </summary>
        public FormRetrieve(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
        }



        /// <summary>
        /// The order of steps matters: products are fetched first, then existing groups, then
        /// alerts, and the timestamp is saved last. A failure at any step skips the timestamp, so
        /// the next run covers the same window again.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode) StartUpRetrieveAndReretrieve()
        {
            // This single instant is the end of every download window in this run and later
            // becomes last_time. The next run's window therefore starts exactly where this one
            // ended.
            var startDateTime = GetTimeNow();
            try
            {
                // Any tagged failure in this step carries FN_003, while the vulnerability and
                // alert steps use FN_002.
                RetrieveProduct();
                // Every stored group is updated over the window from last_time to startDateTime.
                // No newly stored group name is passed here.
                RetrieveVulForExistingGroup(startDateTime, null);
                RetrieveAlert(startDateTime);
            }
            catch (Exception ex)
            {
                // The Retrieve* steps add functionCode to any exception that already has
                // returnCode, so a tagged failure has both keys by this point. An exception
                // without returnCode is rethrown to the caller.
                if (ex.Data.Contains("returnCode") & ex.Data.Contains("functionCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, ex.Data["functionCode"].ToString());
                }
                throw ex;
            }
            // SetRetrievedTime tags its failures with returnCode only, so this catch supplies the
            // function code itself.
            try
            {
                // This runs only after every retrieval step has succeeded. A failed run therefore
                // leaves last_time unchanged.
                SetRetrievedTime(startDateTime);
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_004");
                }
                throw ex;
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_004");
        }

        /// <summary>
        /// vul_group holds the group being stored, read from its first row, and cpes holds that
        /// group's products. The new group gets its full history from its own start_datetime, while
        /// the other groups are brought up to the same end time.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode) GroupStoreRetrieve(DataTable vul_group, List<string> cpes)
        {
            var startDateTime = GetTimeNow();
            try
            {
                // If vul_group is empty, indexing row 0 throws an untagged exception, which the
                // catch below rethrows.
                String newGroupName = vul_group.Select()[0]["group_name"].ToString();
                // The group being stored is dropped from the existing-group update, because
                // RetrieveVulForNewGroup fetches its whole window separately.
                RetrieveVulForExistingGroup(startDateTime, newGroupName);
                RetrieveAlert(startDateTime);
                // This runs last. Besides the entries, it writes the group row with new set to 1
                // and stores the group's links.
                RetrieveVulForNewGroup(vul_group, cpes, startDateTime);
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode") & ex.Data.Contains("functionCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, ex.Data["functionCode"].ToString());
                }
                throw ex;
            }
            try
            {
                SetRetrievedTime(startDateTime);
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_010");
                }
                throw ex;
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_010");
        }

        /// <summary>
        /// Each tuple pairs a one-row group table with that group's products. Groups in the list
        /// are only fetched as new groups; groups already stored are not updated in this run.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode) SystemFileImportRetrieve(List<Tuple<DataTable, List<string>>> groupList)
        {
            var startDateTime = GetTimeNow();
            try
            {
                RetrieveProduct();
                RetrieveAlert(startDateTime);

                // A failure part way through stops the loop. Groups written before the failure
                // stay in the database, but the retrieval time is not advanced.
                foreach (Tuple<DataTable, List<string>> item in groupList)
                {
                    var group = item.Item1;
                    var cpes = item.Item2;

                    RetrieveVulForNewGroup(group, cpes, startDateTime);
                }
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode") & ex.Data.Contains("functionCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, ex.Data["functionCode"].ToString());
                }
                throw ex;
            }
            try
            {
                SetRetrievedTime(startDateTime);
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_031");
                }
                throw ex;
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_031");
        }


        /// <summary>
        /// The proxy row comes from the caller's table, not from the stored proxy settings. Any
        /// failure, tagged or not, is returned as a tuple with FN_029.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode) CheckProxyConnection(DataTable proxy)
        {
            HttpClientHandler handler = new HttpClientHandler();
            try
            {
                handler = SetProxySetting(proxy);
                // The outcome depends only on whether building the handler and constructing
                // RetrieveInfo throw. The object itself is not used afterwards.
                RetrieveInfo retrieve = new RetrieveInfo("https://jvndb.jvn.jp/apis/myjvn/versioninfo/mjcheck4_versioninfo.xml", "api_notification", handler, GetVersion());

            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_029");
                }
                else
                {
                    // An untagged exception is reported as 101 here. The retrieval entry points
                    // rethrow such exceptions instead.
                    return (101, ex.Message, "FN_029");
                }
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_029");
        }

        /// <summary>
        /// On failure the notification text in the tuple is an empty string.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode, string resultNotification) RetrieveNotification()
        {
            string notification = "";
            try
            {
                RetrieveNotification ret = new RetrieveNotification(GetProxySetting(), GetVersion());
                notification = ret.notification;
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_001", "");
                }
                throw ex;
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_001", resultNotification: notification);
        }


        /// <summary>
        /// Downloads every entry for the group's products from its start_datetime to endDatetime.
        /// It then stores the entries, the group row (marked new) and one link row per entry, in
        /// that order. Tagged failures carry FN_002.
        /// </summary>
        public void RetrieveVulForNewGroup(DataTable vul_group, List<string> cpes, DateTime endDatetime)
        {


            DataTable vul_belongs_to_vul_group = new DataTable();
            DataTable vul = new DataTable();
            try
            {
                // This is a schema-only copy. Only the link rows added below are saved, so
                // existing links are not written again.
                vul_belongs_to_vul_group = GetDataTable("vul_belongs_to_vul_group", true);
                DataRow groupRow = vul_group.Select()[0];
                string uuid = groupRow["uuid"].ToString();
                string groupName = groupRow["group_name"].ToString();
                DateTime startDatetime;
                // If start_datetime cannot be parsed, TryParse leaves DateTime.MinValue, and the
                // window then reaches back to the earliest possible date.
                DateTime.TryParse(groupRow["start_datetime"].ToString(), out startDatetime);
                // The empty vul copy gives the download class the table's columns to fill.
                RetrieveVul retrieve_vul = new RetrieveVul(startDatetime, endDatetime, cpes, GetDataTable("vul", true), GetProxySetting(), GetVersion());
                // Each downloaded entry gets one link to this group. Because the group is new, no
                // links for it are checked in the database.
                foreach (string vulinfoId in retrieve_vul.vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList())
                {
                    DataRow row = vul_belongs_to_vul_group.NewRow();
                    row["vulinfo_id"] = vulinfoId;
                    row["group_name"] = groupName;
                    vul_belongs_to_vul_group.Rows.Add(row);
                }
                // Copy gives vul its own rows, independent of the download object's table.
                vul = retrieve_vul.vul.Copy();
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    // Only tagged exceptions get a function code. Untagged ones pass up unchanged
                    // and are rethrown by the entry point.
                    ex.Data.Add("functionCode", "FN_002");
                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }
            ///産出物
            ///vul
            ///vul_belongs_to_vul_group
            ///

            if (vul.Rows.Count > 0)
            {
                // Entries are saved before the group and its links.
                var vulResult = mainForm.getClassData().setVulDB(vul);
                if (vulResult.returnValue != 0)
                {
                    throw new Mjcheck4DBException(vulResult.exceptionMessage)
                    {
                        Data =
                          {
            {
              "returnCode",
              101
            },
            {
              "functionCode",
              "FN_002"
            }
                          }
                    };
                }
            }
            // new = 1 has two effects. It makes GetNewUpdateStateVul use the group's inclusive
            // start_datetime window, and it puts the group on the list that the next
            // RetrieveVulForExistingGroup passes to setExistingVulGroup.
            vul_group.Rows[0]["new"] = 1;

            // Accepting the edit leaves the row in the Unchanged state before the table is handed
            // to setVulGroup.
            vul_group.AcceptChanges();
            // Group and product list are stored together after the entries.
            var groupResult = mainForm.getClassData().setVulGroup(vul_group, cpes);
            if (groupResult.returnValue != 0)
            {
                throw new Mjcheck4DBException(groupResult.exceptionMessage)
                {
                    Data =
          {
            {
              "returnCode",
              101
            },
            {
              "functionCode",
              "FN_002"
            }
          }
                };
            }
            // Link rows are saved only when the download returned at least one entry.
            if (vul_belongs_to_vul_group.Rows.Count > 0)
            {
                var linkResult = mainForm.getClassData().setVulBelongsVulGroupDB(vul_belongs_to_vul_group);
                if (linkResult.returnValue != 0)
                {
                    throw new Mjcheck4DBException(linkResult.exceptionMessage)
                    {
                        Data =
            {
              {
                "returnCode",
                101
              },
              {
                "functionCode",
                "FN_002"
              }
            }
                    };
                }
            }
        }

        /// <summary>
        /// Refreshes every stored group except newGroupName over the window from last_time to
        /// endDatetime. Entries are merged across groups, and only links not yet in the database
        /// are added. Once the data is saved, groups still flagged new = 1 are passed to
        /// setExistingVulGroup.
        /// </summary>
        public void RetrieveVulForExistingGroup(DateTime endDatetime, string newGroupName)
        {
            DataTable vul = new DataTable();
            DataTable vul_group = new DataTable();
            DataTable vul_belongs_to_vul_group = new DataTable();
            try
            {
                // This is an empty accumulator for entries from all groups, filled through
                // ImportRow.
                vul = GetDataTable("vul", true);
                // This is the full group table, because each stored group is iterated.
                vul_group = GetDataTable("vul_group", false);
                // This starts empty and collects only links that are not yet stored, through
                // NewVulBelongsToVulGroupTable.
                vul_belongs_to_vul_group = GetDataTable("vul_belongs_to_vul_group", true);
                // Rows for the group being stored are removed only from this in-memory copy. The
                // database is untouched, and the group is neither updated nor switched to existing
                // in this call.
                if (vul_group.Select("group_name='" + newGroupName + "'").Count() > 0)
                {
                    foreach (DataRow row in vul_group.Select("group_name='" + newGroupName + "'"))
                    {
                        vul_group.Rows.Remove(row);
                    }
                    vul_group.AcceptChanges();
                }
                // With no groups left there is nothing to download. The method returns early and
                // writes nothing, including the new-to-existing switch.
                if (vul_group.Rows.Count == 0)
                {
                    return;
                }
                // Unlike RetrieveAlert, there is no fallback start here. Updating groups needs a
                // previous retrieval time.
                DateTime? lastTime = GetLastTime();
                if (!lastTime.HasValue)
                {
                    // The exception is tagged with returnCode only. The catch below adds FN_002.
                    throw new Mjcheck4DBException("retrieve_timeテーブルのlast_timeがnullです。")
                    {
                        Data =
            {
              {
                "returnCode",
                101
              }
            }
                    };
                }
                // Groups run one after another. A failure in any group aborts the whole call
                // before anything is saved, because all writes come after the loop.
                foreach (DataRow groupRow in vul_group.Rows)
                {
                    string groupName = groupRow["group_name"].ToString();
                    // This throws when a group has no stored products, which stops the update for
                    // every group.
                    List<string> cpesBelongsToVulGroup = GetCpesBelongsToVulGroup(groupName);
                    // A fresh empty vul table is used for each group, so each download holds only
                    // that group's results.
                    RetrieveVul retrieveVul = new RetrieveVul(lastTime.Value, endDatetime, cpesBelongsToVulGroup, GetDataTable("vul", true), GetProxySetting(), GetVersion());
                    List<string> downloadedIds = retrieveVul.vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
                    // The same table is returned and reassigned, so links accumulate across
                    // groups.
                    vul_belongs_to_vul_group = NewVulBelongsToVulGroupTable(vul_belongs_to_vul_group, groupName, downloadedIds);
                    List<string> collectedIds = vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();

                    // vul accumulates entries across groups, so an entry shared by two
                    // groups is imported once. For example, if group A yields {1, 2} and group B
                    // yields {2, 3}, B adds only 3.
                    foreach (var vulinfoID in downloadedIds.Except(collectedIds))
                    {
                        // Only the first row with the id is imported.
                        DataRow[] downloadedRows = retrieveVul.vul.Select("vulinfo_id='" + vulinfoID + "'");
                        vul.ImportRow(downloadedRows[0]);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    ex.Data.Add("functionCode", "FN_002");
                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }
            ///産出物
            ///vul
            ///vul_group
            if (vul.Rows.Count > 0)
            {
                // All groups' new entries are written in a single call.
                var vulResult = mainForm.getClassData().setVulDB(vul);
                if (vulResult.returnValue != 0)
                {
                    throw new Mjcheck4DBException(vulResult.exceptionMessage)
                    {
                        Data =
            {
              {
                "returnCode",
                101
              },
              {
                "functionCode",
                "FN_002"
              }
            }
                    };
                }
            }
            // Only links found missing from the database reach this point.
            if (vul_belongs_to_vul_group.Rows.Count > 0)
            {
                var linkResult = mainForm.getClassData().setVulBelongsVulGroupDB(vul_belongs_to_vul_group);
                if (linkResult.returnValue != 0)
                {
                    throw new Mjcheck4DBException(linkResult.exceptionMessage)
                    {
                        Data =
            {
              {
                "returnCode",
                101
              },
              {
                "functionCode",
                "FN_002"
              }
            }
                    };
                }
            }
            // Reached only after entries and links are saved. A group stored through
            // GroupStoreRetrieve keeps new = 1 until a later run lists it here. For example, the
            // next StartUpRetrieveAndReretrieve updates it from last_time and then calls
            // setExistingVulGroup for it.
            DataRow[] newGroupRows = vul_group.Select("new = 1");
            if (newGroupRows.Count() != 0)
            {
                foreach (DataRow groupRow in newGroupRows)
                {
                    string groupName = groupRow["group_name"].ToString();
                    var existingResult = mainForm.getClassData().setExistingVulGroup(groupName);
                    if (existingResult.returnValue != 0)
                    {
                        throw new Mjcheck4DBException(existingResult.exceptionMessage)
                        {
                            Data =
              {
                {
                  "returnCode",
                  101
                },
                {
                  "functionCode",
                  "FN_002"
                }
              }
                        };
                    }
                }
            }

        }

        /// <summary>
        /// Downloads alerts from last_time to endDatetime and saves them when any arrive. Tagged
        /// failures carry FN_002.
        /// </summary>
        public void RetrieveAlert(DateTime endDatetime)
        {
            DataTable alert = new DataTable();
            try
            {
                // When nothing has been retrieved yet, last_time is null, and a fixed local start
                // date is used instead.
                DateTime? lastTime = GetLastTime();
                if (!lastTime.HasValue)
                {
                    lastTime = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Local);
                }
                // The empty alert copy supplies the columns for the download to fill.
                RetrieveAlert ret = new RetrieveAlert(lastTime.Value, endDatetime, GetDataTable("alert", true), GetProxySetting(), GetVersion());
                alert = ret.alert;
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    ex.Data.Add("functionCode", "FN_002");
                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }
            ///産出物
            ///alert

            if (alert.Rows.Count > 0)
            {
                var alertResult = mainForm.getClassData().setAlertDB(alert);
                if (alertResult.returnValue != 0)
                {
                    throw new Mjcheck4DBException(alertResult.exceptionMessage)
                    {
                        Data =
                          {
            {
              "returnCode",
              101
            },
            {
              "functionCode",
              "FN_002"
            }
                          }
                    };
                }
            }

        }

        /// <summary>
        /// Product lists are downloaded without a time window. Tagged failures carry FN_003.
        /// </summary>
        public void RetrieveProduct()
        {
            DataTable jvn_ipedia_product = new DataTable();
            try
            {
                // The empty product copy supplies the columns for the download to fill.
                RetrieveProduct retrieve = new RetrieveProduct(GetDataTable("jvn_ipedia_product", true), GetProxySetting(), GetVersion());
                jvn_ipedia_product = retrieve.jvn_ipedia_product;
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    ex.Data.Add("functionCode", "FN_003");
                    throw ex;
                }
                else
                {
                    throw ex;
                }
            }
            ///産出物
            ///jvn_ipedia_product

            var productResult = mainForm.getClassData().setProductListDB(jvn_ipedia_product);
            // The product table is saved even when it has no rows. The vulnerability and alert
            // steps skip their save in that case.
            if (productResult.returnValue != 0)
            {
                throw new Mjcheck4DBException(productResult.exceptionMessage)
                {
                    Data =
                          {
            {
              "returnCode",
              101
            },
            {
              "functionCode",
              "FN_003"
            }
                          }
                };
            }
        }

        /// <summary>
        /// Returns one label per id in vulinfoIdList, in the same order. The label is 新規 if the
        /// entry was first published in the group's window, otherwise 更新 if it was last updated in
        /// that window, otherwise empty. Every failure comes back as a tuple with FN_015.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode, List<string> newUpdateStates) GetNewUpdateStateVul(string groupName, List<string> vulinfoIdList)
        {
            List<string> newUpdateStates = new List<string>();
            DataTable vul;
            try
            {
                // The group table is needed to read the group's new flag and start_datetime.
                DataTable vulGroup = GetDataTable("vul_group", false);
                // The full table is needed, because the ids are looked up in stored entries.
                vul = GetDataTable("vul", false);
                DateTime? lastTime = GetLastTime();

                DataRow[] rowsWithGroupName = vulGroup.Select($"group_name='{groupName}'");
                if (rowsWithGroupName.Count() == 0)
                {
                    // An unknown group gives 101 and an empty list rather than one label per id.
                    return (101, $"グループ{groupName}がvul_groupテーブルに存在しません。", "FN_015", new List<string>());
                }
                else
                {
                    DataRow row = rowsWithGroupName[0];

                    if (!lastTime.HasValue)
                    {
                        return (101, "retrieve_timeテーブルのlast_timeがnullです。", "FN_015", new List<string>());
                    }
                    else
                    {
                        // The window ends at the last retrieval, not at the current time.
                        DateTime endTime = lastTime.Value;

                        // This query is deferred: each CopyToDataTable below runs it again and
                        // builds a separate table.
                        var queryVul = from v in vul.AsEnumerable()
                                          where vulinfoIdList.Contains(v.Field<string>("vulinfo_id"))
                                          select v;

                        // CopyToDataTable throws InvalidOperationException when no stored entry
                        // matches the ids. The catch below turns that into 101 with an empty list.
                        var vulTableSelected = queryVul.CopyToDataTable();


                        // Groups still flagged new are judged against their own start_datetime.
                        // Existing groups use the previous retrieval time.
                        if (Convert.ToInt32(row["new"]) == 1)
                        {

                            // Both ends of this window are inclusive, so an entry published
                            // exactly at start_datetime counts as new.
                            DateTime.TryParse(row["start_datetime"].ToString(), out DateTime startTime);
                            //vulinfoIdsNew：新規登録においては、時間内に公表の脆弱性すべて
                            List<string> vulinfoIdsNew = new List<string>();
                            DataRow[] rowsNew = vulTableSelected.Select($"#{startTime}# <= CONVERT(datetime_first_published, 'System.DateTime') and CONVERT(datetime_first_published, 'System.DateTime')<=#{endTime}#");
                            if (rowsNew.Count() > 0)
                            {
                                DataTable vulTableSelectedNew = rowsNew.CopyToDataTable();
                                vulinfoIdsNew = vulTableSelectedNew.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
                            }

                            List<string> vulinfoIdsUpd = new List<string>();

                            // A second table is built because rowsNew has already been copied out
                            // of vulTableSelected.
                            var vulTableCandidatesUpd = queryVul.CopyToDataTable();


                            DataRow[] rowsUpd = vulTableCandidatesUpd.Select($"#{startTime}# <= CONVERT(datetime_last_updated, 'System.DateTime') and CONVERT(datetime_last_updated, 'System.DateTime')<=#{endTime}#");
                            if (rowsUpd.Count() > 0)
                            {
                                DataTable vulTableSelectedUpd = rowsUpd.CopyToDataTable();
                                vulinfoIdsUpd = vulTableSelectedUpd.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
                            }


                            // New takes precedence: an entry both published and updated in the
                            // window is labelled 新規.
                            foreach (string vulinfoId in vulinfoIdList)
                            {
                                if (vulinfoIdsNew.Contains(vulinfoId))
                                {
                                    newUpdateStates.Add("新規");
                                }
                                else if (vulinfoIdsUpd.Contains(vulinfoId))
                                {
                                    newUpdateStates.Add("更新");
                                }
                                else
                                {
                                    newUpdateStates.Add("");
                                }
                            }
                        }
                        else
                        {
                            // For an existing group, the window runs from the run before last to
                            // the last run.
                            DateTime? startTime = GetTimeBeforeLast();
                            if (!startTime.HasValue)
                            {
                                // A group that is not new, with only one recorded run, cannot be
                                // labelled, so an error is returned.
                                return (101, "retrieve_timeテーブルのtime_before_lastがnullです。", "FN_015", new List<string>());
                            }

                            List<string> vulinfoIdsNew = new List<string>();
                            // The lower bound is exclusive because the earlier run already covered
                            // that instant. For example, with time_before_last at 10:00 and
                            // last_time at 12:00, an entry published at 10:00 and updated at 11:30
                            // gets 更新.
                            DataRow[] rowsNew = vulTableSelected.Select($"#{startTime}# < CONVERT(datetime_first_published, 'System.DateTime') and CONVERT(datetime_first_published, 'System.DateTime')<=#{endTime}#");
                            if (rowsNew.Count() > 0)
                            {
                                DataTable vulTableSelectedNew = rowsNew.CopyToDataTable();
                                vulinfoIdsNew = vulTableSelectedNew.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();

                            }

                            List<string> vulinfoIdsUpd = new List<string>();

                            var vulTableCandidatesUpd = queryVul.CopyToDataTable();

                            DataRow[] rowsUpd = vulTableCandidatesUpd.Select($"#{startTime}# < CONVERT(datetime_last_updated, 'System.DateTime') and CONVERT(datetime_last_updated, 'System.DateTime')<=#{endTime}#");
                            if (rowsUpd.Count() > 0)
                            {
                                DataTable vulTableSelectedUpd = rowsUpd.CopyToDataTable();
                                vulinfoIdsUpd = vulTableSelectedUpd.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
                            }

                            // The same precedence applies as in the new-group branch: 新規 first,
                            // then 更新, then empty.
                            foreach (string vulinfoId in vulinfoIdList)
                            {
                                if (vulinfoIdsNew.Contains(vulinfoId))
                                {
                                    newUpdateStates.Add("新規");
                                }
                                else if (vulinfoIdsUpd.Contains(vulinfoId))
                                {
                                    newUpdateStates.Add("更新");
                                }
                                else
                                {
                                    newUpdateStates.Add("");
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_015", new List<string>());
                }
                else
                {
                    return (101, ex.Message, "FN_015", new List<string>());
                }
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_015", newUpdateStates);
        }


        /// <summary>
        /// Labels alert ids the same way GetNewUpdateStateVul labels entries, using the last two
        /// retrieval times as the window. The result list parallels alertIdList, and failures
        /// return FN_015.
        /// </summary>
        public (int returnValue, string exceptionMessage, string functionCode, List<string> newUpdateStates) GetNewUpdateStateAlert(List<string> alertIdList)
        {
            List<string> newUpdateStates = new List<string>();
            DataTable alert;
            try
            {
                alert = GetDataTable("alert", false);
                DateTime? lastTime = GetLastTime();

                // Before any retrieval, this returns success with an empty list rather than one
                // label per id.
                if (!lastTime.HasValue)
                {
                    return (0, "", "FN_015", new List<string>());
                }
                else
                {
                    DateTime endTime = lastTime.Value;

                    // This may be null when only one retrieval has run. That case is handled by
                    // the fallback branch below.
                    DateTime? startTime = GetTimeBeforeLast();


                    var queryAlert = from a in alert.AsEnumerable()
                                     where alertIdList.Contains(a.Field<string>("alert_id"))
                                     select a;

                    // As with entries, CopyToDataTable throws when no stored alert matches, and
                    // the catch reports 101.
                    var alertTableSelected = queryAlert.CopyToDataTable();

                    // With a single recorded run, the window starts at the same fixed date
                    // RetrieveAlert falls back to, and both ends are inclusive.
                    if (!startTime.HasValue)
                    {
                        startTime = new DateTime(2018, 1, 1, 0, 0, 0, DateTimeKind.Local);

                        List<string> alertIdsNew = new List<string>();
                        DataRow[] rowsNew = alertTableSelected.Select($"#{startTime}# <= CONVERT(datetime_first_published, 'System.DateTime') and CONVERT(datetime_first_published, 'System.DateTime')<=#{endTime}#");
                        if (rowsNew.Count() > 0)
                        {
                            DataTable alertTableSelectedNew = rowsNew.CopyToDataTable();
                            alertIdsNew = alertTableSelectedNew.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
                        }

                        List<string> alertIdsUpd = new List<string>();

                        var alertTableCandidatesUpd = queryAlert.CopyToDataTable();


                        DataRow[] rowsUpd = alertTableCandidatesUpd.Select($"#{startTime}# <= CONVERT(datetime_last_updated, 'System.DateTime') and CONVERT(datetime_last_updated, 'System.DateTime')<=#{endTime}#");
                        if (rowsUpd.Count() > 0)
                        {
                            DataTable alertTableSelectedUpd = rowsUpd.CopyToDataTable();
                            alertIdsUpd = alertTableSelectedUpd.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
                        }


                        foreach (string alertId in alertIdList)
                        {
                            if (alertIdsNew.Contains(alertId))
                            {
                                newUpdateStates.Add("新規");
                            }
                            else if (alertIdsUpd.Contains(alertId))
                            {
                                newUpdateStates.Add("更新");
                            }
                            else
                            {
                                newUpdateStates.Add("");
                            }
                        }
                    }
                    else
                    {
                        // With two recorded runs, the lower bound is exclusive, because the
                        // earlier run's window ended inclusively at that time.
                        List<string> alertIdsNew = new List<string>();
                        DataRow[] rowsNew = alertTableSelected.Select($"#{startTime}# < CONVERT(datetime_first_published, 'System.DateTime') and CONVERT(datetime_first_published, 'System.DateTime')<=#{endTime}#");
                        if (rowsNew.Count() > 0)
                        {
                            DataTable alertTableSelectedNew = rowsNew.CopyToDataTable();
                            alertIdsNew = alertTableSelectedNew.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
                        }

                        List<string> alertIdsUpd = new List<string>();

                        var alertTableCandidatesUpd = queryAlert.CopyToDataTable();


                        DataRow[] rowsUpd = alertTableCandidatesUpd.Select($"#{startTime}# < CONVERT(datetime_last_updated, 'System.DateTime') and CONVERT(datetime_last_updated, 'System.DateTime')<=#{endTime}#");
                        if (rowsUpd.Count() > 0)
                        {   
                            DataTable alertTableSelectedUpd = rowsUpd.CopyToDataTable();
                            alertIdsUpd = alertTableSelectedUpd.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
                        }

                        foreach (string alertId in alertIdList)
                        {
                            if (alertIdsNew.Contains(alertId))
                            {
                                newUpdateStates.Add("新規");
                            }
                            else if (alertIdsUpd.Contains(alertId))
                            {
                                newUpdateStates.Add("更新");
                            }
                            else
                            {
                                newUpdateStates.Add("");
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                if (ex.Data.Contains("returnCode"))
                {
                    return ((int)ex.Data["returnCode"], ex.Message, "FN_015", new List<string>());
                }
                else
                {
                    return (101, ex.Message, "FN_015", new List<string>());
                }
            }
            return (returnValue: 0, exceptionMessage: "", functionCode: "FN_015", newUpdateStates);
        }

        /// <summary>
        /// Returns a copy of the named table from the data layer. With isCleared true, the rows are
        /// removed but the columns are kept, which gives an empty table ready for NewRow and
        /// ImportRow. A read failure throws tagged with returnCode 101 and no function code.
        /// </summary>
        public DataTable GetDataTable(string table_name, bool isCleared)
        {
            DataTable clone = new DataTable();
            (int returnValue, string exceptionMessage, DataTable tableCopy) = mainForm.getClassData().getTable(table_name);
            if (returnValue == 0)
            {
                // DataTable.Copy gives this class its own table, so edits here do not change the
                // table the data layer returned.
                clone = tableCopy.Copy();
                if (isCleared)
                {
                    // Clear removes the rows but leaves the columns in place.
                    clone.Clear();
                }
            }
            else
            {
                throw new Mjcheck4DBException(exceptionMessage)
                {
                    Data =
          {
            {
              "returnCode",
              101
            }
          }
                };
            }
            return clone;
        }

        /// <summary>
        /// Returns the cpe values of the products stored for groupName. Both a read failure and a
        /// group with no products throw tagged with 101.
        /// </summary>
        public List<string> GetCpesBelongsToVulGroup(string groupName)
        {
            (int returnValue, string exceptionMessage, DataTable pro) = mainForm.getClassData().getProduct(groupName);
            if (returnValue != 0)
            {
                throw new Mjcheck4DBException(exceptionMessage)
                {
                    Data =
          {
            {
              "returnCode",
              101
            }
          }
                };
            }
            // An empty product list is treated as an error, because a download with no products
            // has nothing to query.
            if (pro.Rows.Count == 0)
            {
                throw new Mjcheck4DBException("グループに設定された製品がDBに保存されていません。")
                {
                    Data =
          {
            {
              "returnCode",
              101
            }
          }
                };
            }
            // The list holds one cpe per product row, in row order.
            return new List<string>(from x in pro.Copy().AsEnumerable()
                                    select x.Field<string>("cpe"));
        }

        /// <summary>
        /// Reads last_time from the DEFAULT row of retrieved_time. It returns null when the value
        /// is DBNull or cannot be parsed, because DBNull turns into an empty string and TryParse
        /// then fails.
        /// </summary>
        private DateTime? GetLastTime()
        {
            DataTable dt = GetDataTable("retrieved_time", false);
            DataRow[] rows = dt.Select("name='DEFAULT'");
            DataRow row;
            try
            {
                // An empty match throws IndexOutOfRangeException here. The exception is tagged
                // with 101 so that callers' catches can add their function code.
                row = rows[0];
            }
            catch (IndexOutOfRangeException ex)
            {
                ex.Data.Add("returnCode", 101);
                throw ex;
            }
            if (DateTime.TryParse(row["last_time"].ToString(), out DateTime result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetLastTime, but for time_before_last, which stays null until a second
        /// retrieval is saved.
        /// </summary>
        public DateTime? GetTimeBeforeLast()
        {
            DataTable dt = GetDataTable("retrieved_time", false);
            DataRow[] rows = dt.Select("name='DEFAULT'");
            DataRow row;
            try
            {
                row = rows[0];
            }
            catch (IndexOutOfRangeException ex)
            {
                ex.Data.Add("returnCode", 101);
                throw ex;
            }
            if (DateTime.TryParse(row["time_before_last"].ToString(), out DateTime result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// This is local time. The value stamped here becomes the stored last_time.
        /// </summary>
        public DateTime GetTimeNow()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// Adds a link row to vul_belongs_to_vul_group_new for each id not already linked to
        /// groupName in the database, and returns the same table. For example, if the database has
        /// (1, A) and ids {1, 2} arrive for A, only (2, A) is added.
        /// </summary>
        private DataTable NewVulBelongsToVulGroupTable(DataTable vul_belongs_to_vul_group_new, string groupName, List<string> vulinfoIds)
        {
            // The full stored link table is used only to check for existing pairs.
            DataTable vul_belongs_to_vul_group = GetDataTable("vul_belongs_to_vul_group", false);
            foreach (var vulinfoId in vulinfoIds)
            {
                DataRow row = vul_belongs_to_vul_group_new.NewRow();
                // A pair that is already stored is skipped, and its unused new row is never added.
                if (vul_belongs_to_vul_group.Select("vulinfo_id='" + vulinfoId + "' and group_name='" + groupName + "'").Count() == 0)
                {
                    row["vulinfo_id"] = vulinfoId;
                    row["group_name"] = groupName;
                    vul_belongs_to_vul_group_new.Rows.Add(row);
                }
            }
            return vul_belongs_to_vul_group_new;
        }

        /// <summary>
        /// Builds the handler from the stored DEFAULT proxy row.
        /// </summary>
        public HttpClientHandler GetProxySetting()
        {
            DataTable proxy = GetDataTable("proxy", false);
            return SetProxySetting(proxy);
        }

        /// <summary>
        /// Turns the DEFAULT row of the given proxy table into an HttpClientHandler. A missing row
        /// throws tagged with 101.
        /// </summary>
        public HttpClientHandler SetProxySetting(DataTable proxy)
        {
            HttpClientHandler handler = new HttpClientHandler();
            DataRow[] rows = proxy.Select("name='DEFAULT'");
            DataRow row;
            try
            {
                row = rows[0];
            }
            catch (IndexOutOfRangeException ex)
            {
                ex.Data.Add("returnCode", 101);
                throw ex;
            }
            int proxyEnabled = Convert.ToInt32(row["proxy_enabled"]);
            object address = row["address"];
            object port = row["port"];
            int authEnabled = Convert.ToInt32(row["auth_enabled"]);
            object user = row["user"];
            object password = row["password"];
            // UseProxy is set before the enabled check. With proxy_enabled 0, the handler is
            // returned with no explicit Proxy.
            handler.UseProxy = true;
            if (proxyEnabled == 0)
            {
                return handler;
            }
            string proxyAddress = address.ToString();
            // The port is appended only when the column holds a value. For example, address host
            // and port 8080 give host:8080.
            if (!(row["port"] == System.DBNull.Value) & (row["port"] != null))
            {
                proxyAddress = proxyAddress + ":" + port.ToString();
            }
            handler.Proxy = new System.Net.WebProxy(proxyAddress);
            // Only the value 1 adds credentials. Any other value leaves the proxy without them.
            if (authEnabled == 1)
            {
                handler.Proxy.Credentials = new System.Net.NetworkCredential(user.ToString(), password.ToString());
            }
            return handler;
        }

        /// <summary>
        /// The version string comes from the data layer and is passed to every download class. A
        /// read failure throws tagged with 101.
        /// </summary>
        public string GetVersion()
        {
            (int returnValue, string exceptionMessage, string version) = mainForm.getClassData().getVersion();
            if (returnValue != 0)
            {
                throw new Mjcheck4DBException(exceptionMessage)
                {
                    Data =
                      {
            {
              "returnCode",
              101
            }
                      }
                };
            }
            return version;
        }

        /// <summary>
        /// Records lastTime as last_time and moves the previous last_time into time_before_last.
        /// This sliding pair is the window that GetNewUpdateStateVul and GetNewUpdateStateAlert
        /// use.
        /// </summary>
        public void SetRetrievedTime(DateTime lastTime)
        {
            DataTable retrieved_time = GetDataTable("retrieved_time", false);
            // The first row is taken without filtering on name, whereas the readers look up the
            // DEFAULT row.
            DataRow row = retrieved_time.Select()[0];
            // On the first retrieval there is no earlier time to move down.
            if (row["last_time"] == System.DBNull.Value)
            {
                row["time_before_last"] = null;
                row["last_time"] = lastTime;
            }
            else
            {
                // If the stored value cannot be parsed, result is DateTime.MinValue, and that
                // value is what moves into time_before_last.
                DateTime.TryParse(row["last_time"].ToString(), out var result);
                row["time_before_last"] = result;
                row["last_time"] = lastTime;
            }
            // Accepting the edits leaves the rows in the Unchanged state before they are passed to
            // the data layer.
            retrieved_time.AcceptChanges();
            // A failed save throws tagged with 101 only. The entry points then add their own
            // function code.
            var timeResult = mainForm.getClassData().setRetrievedTimeDB(retrieved_time);
            if (timeResult.returnValue != 0)
            {
                throw new Mjcheck4DBException(timeResult.exceptionMessage)
                {
                    Data =
          {
            {
              "returnCode",
              101
            }
          }
                };
            }
        }

        /// <summary>
        /// Parses the response and reads the totalRes attribute of the first Status element at any
        /// depth in the namespace registered as ns0. If the element or the attribute is missing, an
        /// exception is thrown rather than 0 being returned.
        /// </summary>
        public static int ResultNum(string xmlText)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlText);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns0", "http://jvndb.jvn.jp/myjvn/Status");
            return Convert.ToInt32(((XmlElement)doc.DocumentElement.SelectSingleNode(".//ns0:Status", nsmgr)).GetAttributeNode("totalRes").InnerXml);
        }

        /// <summary>
        /// Returns false for a 404 before the body is parsed, so a 404 body does not need to be
        /// XML. It also returns false when the response reports zero results.
        /// </summary>
        public static bool CheckResponse(string xmlText, int statusCode)
        {
            if (statusCode == 404)
            {
                return false;
            }
            if (ResultNum(xmlText) == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text of the first node matching the XPath. Both a missing node and empty
        /// text give null, so callers only need to check for one marker.
        /// </summary>
        public static string GetInnerText(string xml, XmlNode node, XmlNamespaceManager nsmgr)
        {
            string innerText = node.SelectSingleNode(xml, nsmgr)?.InnerText;
            if (innerText == null)
            {
                return null;
            }
            if (innerText.Length == 0)
            {
                return null;
            }
            return innerText;
        }

        /// <summary>
        /// With a null XPath the attribute is read from node itself. Otherwise it is read from the
        /// first match. A missing node, or an attribute that is missing or empty, gives null. A
        /// matched node that is not an element makes the cast throw.
        /// </summary>
        public static string GetAttributeXML(string xml, XmlNode node, XmlNamespaceManager nsmgr, string attribute)
        {
            if (xml != null)
            {
                node = node.SelectSingleNode(xml, nsmgr);
            }
            if (node == null)
            {
                return null;
            }
            string value = ((XmlElement)node).GetAttribute(attribute);
            if (value == null)
            {
                return null;
            }
            if (value.Length == 0)
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// Keeps the rows whose datetime_last_updated lies within the window, with both ends
        /// inclusive. When no row falls in the window, the input table is returned as it is.
        /// </summary>
        public static DataTable CheckDatetimeRange(DataTable dt, DateTime startDatetime, DateTime endDatetime)
        {
            DataRow[] rows = dt.Select($"#{startDatetime}# <= CONVERT(datetime_last_updated, 'System.DateTime') and CONVERT(datetime_last_updated, 'System.DateTime')<=#{endDatetime}#");
            if (rows.Length != 0)
            {
                dt = rows.CopyToDataTable().Copy();
            }
            return dt;
        }

        /// <summary>
        /// Container components are released only on an explicit dispose, before the base Form
        /// cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the fixed window size, tool-window border and icon from the form's resources,
        /// inside a layout suspend and resume.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormRetrieve));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1119, 640);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormRetrieve";
            this.Text = "FormRetrieve";
            this.ResumeLayout(false);
        }
    }
}
