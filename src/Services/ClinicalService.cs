/*
 * Fetches clinical data sets from the REST client and publishes each one through its own group of
 * Rx subjects: a loading flag, for some a separate refresh flag, an error message and the items.
 * Each Load method subscribes to one request observable. On success it shapes the response by
 * grouping rows per resident or per order, dropping duplicates or sorting, pushes the result to
 * the items subject and then clears the error. On failure an error-state helper logs the exception
 * to App Center with user and facility properties and pushes a fixed message. Temperatures and O2
 * saturations keep their subscription in a field that blocks a second load until a refresh, a
 * clear or an error resets it, and the Clear and Refresh methods push null items, so subscribers
 * must accept null lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    /// <summary>
    /// Every subject is created once with the instance, and the service only pushes values into
    /// them; none is ever completed.
    /// </summary>
    public class ClinicalService : IClinicalService
    {
        /// <summary>
        /// Holds the temperatures subscription; while it is non-null, LoadClinicalTemps returns at
        /// once. RefreshTempsItem, ClearItems and TempsErrorState set it to null, but a successful
        /// response does not, so after one success a plain load does nothing until one of those
        /// runs.
        /// </summary>
        IDisposable _clinicalTempsDisposable;
        /// <summary>
        /// Same guard for O2 saturations, reset by RefreshO2SatsItem, ClearItems and
        /// O2SatsErrorState but not by a successful response.
        /// </summary>
        IDisposable _clinicalO2SatsDisposable;

        /// <summary>
        /// Sent with every LoadClinicalProgressNotes request; the by-entity load takes its window
        /// from the caller instead.
        /// </summary>
        const int Hours = 24; 

        /// <summary>
        /// Each load calls Rest() afresh and subscribes to the single request observable it
        /// returns.
        /// </summary>
        IHttpClientService HttpClientService { get; }

        /// <summary>
        /// Loaders start true, so a subscriber sees a loading state before the first load runs;
        /// BehaviorSubject replays the latest value to each new subscriber.
        /// </summary>
        public BehaviorSubject<bool> ClinicalTempsLoader { get; set; } = new BehaviorSubject<bool>(true);
        /// <summary>
        /// Refresh flags start false and are raised only by loads started with refresh set, which
        /// keeps a refresh apart from the first load.
        /// </summary>
        public BehaviorSubject<bool> ClinicalTempsRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        public BehaviorSubject<string> ClinicalTempsError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// Starts as an empty list, but ClearItems and RefreshTempsItem push null, so consumers
        /// meet both.
        /// </summary>
        public BehaviorSubject<List<HighTempsDto>> ClinicalTempsItems { get; set; } = new BehaviorSubject<List<HighTempsDto>>(new List<HighTempsDto>());

        public BehaviorSubject<bool> ClinicalO2SatLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<bool> ClinicalO2SatRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        public BehaviorSubject<string> ClinicalO2SatError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<O2SatsDto>> ClinicalO2SatItems { get; set; } = new BehaviorSubject<List<O2SatsDto>>(new List<O2SatsDto>());

        public BehaviorSubject<bool> ClinicalCriticalLabsLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<bool> ClinicalCriticalLabsRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        public BehaviorSubject<string> ClinicalCriticalLabsError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// A plain Subject keeps no value: a subscriber that joins after a load sees nothing until
        /// the next emission, including the null from ClearItems.
        /// </summary>
        public Subject<List<CriticalLabsDto>> ClinicalCriticalLabsItems { get; set; } = new Subject<List<CriticalLabsDto>>();

        public BehaviorSubject<bool> ClinicalAbnormalVitalsLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<bool> ClinicalAbnormalVitalsRefreshLoader { get; set; } = new BehaviorSubject<bool>(false);
        public BehaviorSubject<string> ClinicalAbnormalVitalsError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// Also a plain Subject, with the same late-subscriber behaviour as critical labs.
        /// </summary>
        public Subject<List<AbnormalVitalDto>> ClinicalAbnormalVitalsItems { get; set; } = new Subject<List<AbnormalVitalDto>>();

        public BehaviorSubject<string> ClinicalVitalsError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// Vitals, labs and by-resident progress notes start as null, and their loads set no
        /// loading flag.
        /// </summary>
        public BehaviorSubject<List<VitalDto>> ClinicalVitalsItems { get; set; } = new BehaviorSubject<List<VitalDto>>(null);

        public BehaviorSubject<string> ClinicalLabsError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<LabDto>> ClinicalLabsItems { get; set; } = new BehaviorSubject<List<LabDto>>(null);

        public BehaviorSubject<string> ClinicalProgressNotesError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<ProgressNoteDto>> ClinicalProgressNotesItems { get; set; } = new BehaviorSubject<List<ProgressNoteDto>>(null);
        public BehaviorSubject<bool> ClinicalProgressNotesByEntityLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> ClinicalProgressNotesByEntityError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<ProgressNoteDto>> ClinicalProgressNotesByEntityItems { get; set; } = new BehaviorSubject<List<ProgressNoteDto>>(null);

        public ClinicalService(IHttpClientService httpClientService)
        {
            HttpClientService = httpClientService;
        }

        /// <summary>
        /// Drops both guards so the next temps and O2 loads send new requests, pushes null to every
        /// items and error subject, and raises the main loaders. Refresh loaders are left as they
        /// are, and no subscription is disposed, so a request still in flight can push its result
        /// after the clear.
        /// </summary>
        public void ClearItems()
        {
            _clinicalTempsDisposable = null;
            _clinicalO2SatsDisposable = null;
            ClinicalTempsItems.OnNext(null);
            ClinicalO2SatItems.OnNext(null);
            ClinicalCriticalLabsItems.OnNext(null);
            ClinicalAbnormalVitalsItems.OnNext(null);
            ClinicalVitalsItems.OnNext(null);
            ClinicalLabsItems.OnNext(null);
            ClinicalProgressNotesItems.OnNext(null);
            ClinicalProgressNotesByEntityItems.OnNext(null);
            ClinicalTempsError.OnNext(null);
            ClinicalO2SatError.OnNext(null);
            ClinicalCriticalLabsError.OnNext(null);
            ClinicalAbnormalVitalsError.OnNext(null);
            ClinicalVitalsError.OnNext(null);
            ClinicalLabsError.OnNext(null);
            ClinicalProgressNotesError.OnNext(null);
            ClinicalProgressNotesByEntityError.OnNext(null);
            ClinicalTempsLoader.OnNext(true);
            ClinicalO2SatLoader.OnNext(true);
            ClinicalCriticalLabsLoader.OnNext(true);
            ClinicalAbnormalVitalsLoader.OnNext(true);
            ClinicalProgressNotesByEntityLoader.OnNext(true);
        }

        /// <summary>
        /// Clears only the vitals items and error; nothing is reloaded.
        /// </summary>
        public void ClearVitalsItem()
        {
            ClinicalVitalsItems.OnNext(null);
            ClinicalVitalsError.OnNext(null);
        }

        public void ClearLabsItem()
        {
            ClinicalLabsItems.OnNext(null);
            ClinicalLabsError.OnNext(null);
        }

        /// <summary>
        /// Dropping the guard first is what lets LoadClinicalTemps pass its early return; passing
        /// true then raises and clears the refresh loader instead of the main one.
        /// </summary>
        public void RefreshTempsItem()
        {
            _clinicalTempsDisposable = null;
            ClinicalTempsItems.OnNext(null);
            ClinicalTempsError.OnNext(null);
            LoadClinicalTemps(true);
        }

        /// <summary>
        /// Same order as for temperatures: guard dropped, items and error nulled, then a refresh
        /// load.
        /// </summary>
        public void RefreshO2SatsItem()
        {
            _clinicalO2SatsDisposable = null;
            ClinicalO2SatItems.OnNext(null);
            ClinicalO2SatError.OnNext(null);
            LoadClinicalO2Sats(true);
        }

        /// <summary>
        /// Vitals have no guard, so each call sends a new request even if one is pending;
        /// subscribers see null until the new response or error arrives.
        /// </summary>
        public void RefreshVitalsItem(string residentId)
        {
            ClinicalVitalsItems.OnNext(null);
            ClinicalVitalsError.OnNext(null);
            LoadClinicalVitals(residentId);
        }

        public void RefreshLabsItem(string residentId)
        {
            ClinicalLabsItems.OnNext(null);
            ClinicalLabsError.OnNext(null);
            LoadClinicalLabs(residentId);
        }

        public void RefreshProgressNotesItem(string residentId)
        {
            ClinicalProgressNotesItems.OnNext(null);
            ClinicalProgressNotesError.OnNext(null);
            LoadClinicalProgressNotes(residentId);
        }

        /// <summary>
        /// Unlike a direct LoadClinicalProgressNotesByEntity call, this nulls the previous list and
        /// error first.
        /// </summary>
        public void RefreshProgressNotesByEntityItem(int entityId, int hours)
        {
            ClinicalProgressNotesByEntityItems.OnNext(null);
            ClinicalProgressNotesByEntityError.OnNext(null);
            LoadClinicalProgressNotesByEntity(entityId, hours);
        }

        /// <summary>
        /// Entry for the first load: uses the main loader and is ignored while the guard field is
        /// set.
        /// </summary>
        public void LoadClinicalTemps()
        {
            LoadClinicalTemps(false);
        }

        public void LoadClinicalO2Sats()
        {
            LoadClinicalO2Sats(false);
        }

        /// <summary>
        /// Always passes refresh as false, so the main abnormal-vitals loader is the one that is
        /// set and cleared.
        /// </summary>
        public void LoadClinicalAbnormalVitals(int entityId, DateTime startDate, DateTime endDate)
        {
            LoadClinicalAbnormalVitals(false, entityId, startDate, endDate);
        }

        void LoadClinicalTemps(bool refresh)
        {
            // Returns without touching loaders or items when a subscription is already held, so
            // repeated calls do not start a second request.
            if (_clinicalTempsDisposable != null) return;
            if (refresh)
                ClinicalTempsRefreshLoader.OnNext(true);
            else
                ClinicalTempsLoader.OnNext(true);
            // The first lambda receives one response object carrying status, content and error;
            // the second handles a failing observable, routing it through the same error state and
            // clearing whichever loader was raised.
            _clinicalTempsDisposable = HttpClientService.Rest().GetHighTemps().Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        // Keeps the first row seen for each ClientId as that resident's entry and
                        // orders entries by FullName. Example: rows A, A, B give two entries, A
                        // and B, and the loop below gives A two readings and B one.
                        var list = x.Content.DistinctBy(e => e.ClientId).OrderBy(o => o.FullName).ToList();
                        // Loops over all rows, including the ones kept as entries, so each entry's
                        // own row also becomes one of its readings.
                        foreach (var row in x.Content)
                        {
                            var highTemp = new HighTemps(row);
                            // Find always succeeds here, because list holds one entry for every
                            // ClientId in the content.
                            var resident = list.Find(entry => entry.ClientId == row.ClientId);
                            // Appends when the entry already carries a list, otherwise starts one
                            // with this reading.
                            if (resident.TempsList != null)
                                resident.TempsList.Add(highTemp);
                            else
                                resident.TempsList = new List<HighTemps> { highTemp };
                        }
                        // Items go out before the error is cleared, so an items subscriber briefly
                        // sees the new list while the old error is still current.
                        ClinicalTempsItems.OnNext(list);
                        ClinicalTempsError.OnNext(null);
                    }
                    else
                        TempsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    // Only Refit.ApiException is caught; any other exception from the shaping
                    // above leaves the handler before the loader below is reset.
                    TempsErrorState(e);
                }
                // The loader is reset after both the success path and the failure path. A failure
                // that arrives through the onError callback resets it there.
                if (refresh)
                    ClinicalTempsRefreshLoader.OnNext(false);
                else
                    ClinicalTempsLoader.OnNext(false);
            }, e => { TempsErrorState(e); (refresh ? ClinicalTempsRefreshLoader : ClinicalTempsLoader).OnNext(false); });
        }

        void LoadClinicalO2Sats(bool refresh)
        {
            if (_clinicalO2SatsDisposable != null) return;
            if (refresh)
                ClinicalO2SatRefreshLoader.OnNext(true);
            else
                ClinicalO2SatLoader.OnNext(true);
            // Same shaping as temperatures, keyed by ClientId, with each row wrapped as
            // CovidO2Sats in its entry's SatsList.
            _clinicalO2SatsDisposable = HttpClientService.Rest().GetLowO2Sats().Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        var list = x.Content.DistinctBy(e => e.ClientId).OrderBy(o => o.FullName).ToList();
                        foreach (var row in x.Content)
                        {
                            var o2 = new CovidO2Sats(row);
                            var resident = list.Find(entry => entry.ClientId == row.ClientId);
                            if (resident.SatsList != null)
                                resident.SatsList.Add(o2);
                            else
                                resident.SatsList = new List<CovidO2Sats> { o2 };
                        }
                        ClinicalO2SatItems.OnNext(list);
                        ClinicalO2SatError.OnNext(null);
                    }
                    else
                        O2SatsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    O2SatsErrorState(e);
                }
                if (refresh)
                    ClinicalO2SatRefreshLoader.OnNext(false);
                else
                    ClinicalO2SatLoader.OnNext(false);
            }, e => { O2SatsErrorState(e); (refresh ? ClinicalO2SatRefreshLoader : ClinicalO2SatLoader).OnNext(false); });
        }

        /// <summary>
        /// Has no guard: each call raises the loader and sends a new request, and the subscription
        /// is not kept.
        /// </summary>
        public void LoadClinicalCriticalLabs(DateTime startDate, DateTime endDate)
        {
            ClinicalCriticalLabsLoader.OnNext(true);
            HttpClientService.Rest().GetCriticalLabs(startDate, endDate).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        // Groups by OrderNumber instead of resident: the first row of each order
                        // becomes the entry, sorted by newest ReportedDate and then by FullName.
                        // Example: order 7 with two results and order 9 with one give two entries,
                        // 7 holding two labs and 9 holding one.
                        var list = x.Content.DistinctBy(e => e.OrderNumber).OrderByDescending(o => o.ReportedDate).ThenBy(p => p.FullName).ToList();
                        foreach (var row in x.Content)
                        {
                            var lab = new CriticalLabs(row);
                            var order = list.Find(entry => entry.OrderNumber == row.OrderNumber);
                            if (order.LabsList != null)
                                order.LabsList.Add(lab);
                            else
                                order.LabsList = new List<CriticalLabs> { lab };
                        }
                        // Emitted on a plain Subject, so only subscribers present now receive the
                        // list.
                        ClinicalCriticalLabsItems.OnNext(list);
                        ClinicalCriticalLabsError.OnNext(null);
                    }
                    else
                        CriticalLabsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    CriticalLabsErrorState(e);
                }
                ClinicalCriticalLabsLoader.OnNext(false);
            }, e => { CriticalLabsErrorState(e); ClinicalCriticalLabsLoader.OnNext(false); });
        }

        /// <summary>
        /// Sets no loader; the only feedback is the items or an error message.
        /// </summary>
        public void LoadClinicalVitals(string residentId)
        {
            HttpClientService.Rest().GetVitals(residentId).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        // Keeps the first vital of each Type in response order and drops the rest;
                        // no sorting is applied.
                        ClinicalVitalsItems.OnNext(x.Content.DistinctBy(vital => vital.Type).ToList());
                        ClinicalVitalsError.OnNext(null);
                    }
                    else
                        VitalsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    VitalsErrorState(e);
                }
            }, VitalsErrorState);
        }

        /// <summary>
        /// Passes the response content through unchanged, with no grouping or sorting.
        /// </summary>
        public void LoadClinicalLabs(string residentId)
        {
            HttpClientService.Rest().GetLabs(residentId).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        ClinicalLabsItems.OnNext(x.Content);
                        ClinicalLabsError.OnNext(null);
                    }
                    else
                        LabsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    LabsErrorState(e);
                }
            }, LabsErrorState);
        }

        public void LoadClinicalProgressNotes(string residentId)
        {
            // Sends the Hours constant, 24, as the second argument, so the caller cannot change
            // the window here.
            HttpClientService.Rest().GetProgressNotes(residentId, Hours).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        ClinicalProgressNotesItems.OnNext(x.Content);
                        ClinicalProgressNotesError.OnNext(null);
                    }
                    else
                        ProgressNotesErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    ProgressNotesErrorState(e);
                }
            }, ProgressNotesErrorState);
        }

        public void LoadClinicalProgressNotesByEntity(int entityId, int hours)
        {
            ClinicalProgressNotesByEntityLoader.OnNext(true);
            // The argument is already the window in hours (24, 72 or 168) and is sent as it is.
            HttpClientService.Rest().GetProgressNotesByEntity(entityId, hours).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        // Orders notes by CreatedDate, newest first; the server order is not kept.
                        var list = x.Content.OrderByDescending(note => note.CreatedDate).ToList();
                        ClinicalProgressNotesByEntityItems.OnNext(list);
                        ClinicalProgressNotesByEntityError.OnNext(null);
                    }
                    else
                        ProgressNotesByEntityErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    ProgressNotesByEntityErrorState(e);
                }
                ClinicalProgressNotesByEntityLoader.OnNext(false);
            }, e => { ProgressNotesByEntityErrorState(e); ClinicalProgressNotesByEntityLoader.OnNext(false); });
        }

        /// <summary>
        /// Raises the main loader whatever refresh is, but on completion clears the refresh loader
        /// when refresh is true.
        /// </summary>
        void LoadClinicalAbnormalVitals(bool refresh, int entityId, DateTime startDate, DateTime endDate)
        {
            ClinicalAbnormalVitalsLoader.OnNext(true);
            HttpClientService.Rest().GetAbnormalVitals(entityId, startDate, endDate).Subscribe(x =>
            {
                try
                {
                    if (x.IsSuccessStatusCode)
                    {
                        // Content is pushed as received, without grouping or sorting.
                        ClinicalAbnormalVitalsItems.OnNext(x.Content);
                        ClinicalAbnormalVitalsError.OnNext(null);
                    }
                    else
                        AbnormalVitalsErrorState(x.Error);
                }
                catch (Refit.ApiException e)
                {
                    AbnormalVitalsErrorState(e);
                }
                if (refresh)
                    ClinicalAbnormalVitalsRefreshLoader.OnNext(false);
                else
                    ClinicalAbnormalVitalsLoader.OnNext(false);
            }, e => { AbnormalVitalsErrorState(e); (refresh ? ClinicalAbnormalVitalsRefreshLoader : ClinicalAbnormalVitalsLoader).OnNext(false); });
        }

        /// <summary>
        /// Logs the exception to App Center with a fixed message and the current user, tenant,
        /// client and facility taken from App, then publishes the same message as the error. Items
        /// are left as they are, so an earlier list stays published unless a refresh nulled it.
        /// </summary>
        void TempsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Temps info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            // Dropping the guard lets the next LoadClinicalTemps send a new request instead of
            // returning early.
            _clinicalTempsDisposable = null;
            ClinicalTempsError.OnNext("No Temps info");
        }

        void O2SatsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No O2 Sats info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            // Dropping the guard lets the next LoadClinicalO2Sats send a new request.
            _clinicalO2SatsDisposable = null;
            ClinicalO2SatError.OnNext("No O2 Sats info");
        }

        /// <summary>
        /// Critical labs have no guard to reset, so this helper only logs and publishes its
        /// message.
        /// </summary>
        void CriticalLabsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Critical Labs info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalCriticalLabsError.OnNext("No Critical Labs info");
        }

        /// <summary>
        /// Same pattern as the other helpers, with its own message and error subject.
        /// </summary>
        void AbnormalVitalsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Abnormal Vitals info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalAbnormalVitalsError.OnNext("No Abnormal Vitals info");
        }

        /// <summary>
        /// Also passed directly as the onError handler of the vitals request, so a failing
        /// observable reaches it with no response object.
        /// </summary>
        void VitalsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Vitals info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalVitalsError.OnNext("No Vitals info");
        }

        /// <summary>
        /// Also the onError handler of the labs request; only its message and error subject differ
        /// from the vitals helper.
        /// </summary>
        void LabsErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Labs info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalLabsError.OnNext("No Labs info");
        }

        /// <summary>
        /// Also the onError handler of the by-resident notes request.
        /// </summary>
        void ProgressNotesErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Progress Notes info" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalProgressNotesError.OnNext("No Progress Notes info");
        }

        /// <summary>
        /// Uses a message and subject separate from the by-resident notes, so a failure in one list
        /// does not show in the other.
        /// </summary>
        void ProgressNotesByEntityErrorState(Exception e)
        {
            var crashProperties = new Dictionary<string, string>
            {
                { "Message", "No Progress Notes for Entity" },
                { "Username", App.Username },
                { "TenantId", App.TenantId },
                { "Client", App.ClientCode },
                { "SelectedFacility", App.SelectedFacility }
            };
            Microsoft.AppCenter.Crashes.Crashes.TrackError(e, crashProperties);
            ClinicalProgressNotesByEntityError.OnNext("No Progress Notes for Entity");
        }
    }
}
