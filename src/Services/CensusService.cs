/*
 * Fetches seven census-related reports through a shared REST client and publishes each one through
 * its own three reactive streams: a loading flag, an error message and the item list. Each Load
 * method sets its flag to true and subscribes to the matching request. On a response it either
 * pushes the content, sorted for some reports, and clears the error, or passes the failure to a
 * per-report error-state helper. That helper reports the exception to App Center Crashes with user
 * and facility attributes, then publishes a fixed message. ClearItems resets all seven reports at
 * once; apart from it and the shared client, the reports are independent and can be loaded in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;
using Microsoft.AppCenter.Crashes;
using ReactiveUI;
using Refit;

namespace Quavenor.Services
{
    public class CensusService : ICensusService
    {
        /// <summary>
        /// Set only in the constructor; Rest() is called again on every load rather than cached
        /// here.
        /// </summary>
        private IHttpClientService HttpClientService { get; }

        #region Census Summary Behavior Subjects

        /// <summary>
        /// Starts as true, so a view that subscribes before any load has finished sees a loading
        /// state rather than an empty report. Every loader below starts the same way.
        /// </summary>
        public BehaviorSubject<bool> CensusSummaryLoader { get; set; } = new BehaviorSubject<bool>(true);
        /// <summary>
        /// A null value means no error. The error-state helpers push a fixed message, and a
        /// successful load pushes null back.
        /// </summary>
        public BehaviorSubject<string> CensusSummaryError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// Starts with an empty list, so the first value a subscriber receives is not null until
        /// ClearItems or a load pushes something else.
        /// </summary>
        public BehaviorSubject<List<CensusSummaryDto>> CensusSummaryItems { get; set; } = new BehaviorSubject<List<CensusSummaryDto>>(new List<CensusSummaryDto>());

        #endregion

        #region Census By Resident Behavior Subjects

        public BehaviorSubject<bool> CensusByResidentLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> CensusByResidentError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<CensusByResidentDto>> CensusByResidentItems { get; set; } = new BehaviorSubject<List<CensusByResidentDto>>(new List<CensusByResidentDto>());

        #endregion

        #region Admissions By Resident Behavior Subjects

        public BehaviorSubject<bool> AdmissionsByResidentLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> AdmissionsByResidentError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// Unlike the census lists, this stream and the discharges stream start as null, so
        /// subscribers must handle null from their very first value.
        /// </summary>
        public BehaviorSubject<List<AdmissionsByResidentDto>> AdmissionsByResidentItems { get; set; } = new BehaviorSubject<List<AdmissionsByResidentDto>>(null);

        #endregion

        #region Discharges By Resident Behavior Subjects

        public BehaviorSubject<bool> DischargesByResidentLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> DischargesByResidentError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<DischargesByResidentDto>> DischargesByResidentItems { get; set; } = new BehaviorSubject<List<DischargesByResidentDto>>(null);

        #endregion

        #region Census By Payer Behavior Subjects

        public BehaviorSubject<bool> CensusByPayerLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> CensusByPayerError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<CensusByPayerDto>> CensusByPayerItems { get; set; } = new BehaviorSubject<List<CensusByPayerDto>>(new List<CensusByPayerDto>());

        #endregion

        #region Census Trend Behavior Subjects

        public BehaviorSubject<bool> CensusTrendLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> CensusTrendError { get; set; } = new BehaviorSubject<string>(null);
        public BehaviorSubject<List<CensusTrendDto>> CensusTrendItems { get; set; } = new BehaviorSubject<List<CensusTrendDto>>(new List<CensusTrendDto>());

        #endregion

        #region Hospital Transfers Behavior Subjects

        public BehaviorSubject<bool> HospitalTransfersLoader { get; set; } = new BehaviorSubject<bool>(true);
        public BehaviorSubject<string> HospitalTransfersError { get; set; } = new BehaviorSubject<string>(null);
        /// <summary>
        /// A plain Subject, not a BehaviorSubject: it has no initial value and does not replay the
        /// latest list. A view that subscribes after a load has completed receives nothing until
        /// the next push.
        /// </summary>
        public Subject<List<HospitalTransferDto>> HospitalTransfersItems { get; set; } = new Subject<List<HospitalTransferDto>>();


        #endregion

        public CensusService(IHttpClientService httpClientService)
        {
            HttpClientService = httpClientService;
        }

        /// <summary>
        /// Returns all seven reports to the state of loading, with no data and no error.
        /// Subscribers must accept null items afterwards, including on the streams that began with
        /// an empty list. For hospital transfers, only subscribers present at this moment see the
        /// null, because that stream does not replay.
        /// </summary>
        public void ClearItems()
        {
            CensusSummaryItems.OnNext(null);
            CensusByResidentItems.OnNext(null);
            AdmissionsByResidentItems.OnNext(null);
            DischargesByResidentItems.OnNext(null);
            CensusByPayerItems.OnNext(null);
            CensusTrendItems.OnNext(null);
            HospitalTransfersItems.OnNext(null);
            CensusSummaryError.OnNext(null);
            CensusByResidentError.OnNext(null);
            AdmissionsByResidentError.OnNext(null);
            DischargesByResidentError.OnNext(null);
            CensusByPayerError.OnNext(null);
            CensusTrendError.OnNext(null);
            HospitalTransfersError.OnNext(null);
            CensusSummaryLoader.OnNext(true);
            CensusByResidentLoader.OnNext(true);
            AdmissionsByResidentLoader.OnNext(true);
            DischargesByResidentLoader.OnNext(true);
            CensusByPayerLoader.OnNext(true);
            CensusTrendLoader.OnNext(true);
            HospitalTransfersLoader.OnNext(true);
        }

        public void LoadCensusSummary(DateTime startDate, DateTime endDate)
        {
            // Set before the request so subscribers see loading again even if an earlier load left
            // the flag false.
            CensusSummaryLoader.OnNext(true);

            // The error handler passed to Subscribe covers failures raised by the observable
            // itself, such as network faults. It sets the error stream and sets the loader back
            // to false, so the spinner stops there too.
            HttpClientService.Rest().GetCensusSummary(startDate, endDate).Subscribe(result =>
            {
                // Only ApiException is caught in this block. The success branch also clears any
                // message left behind by an earlier failed load.
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        CensusSummaryItems.OnNext(result.Content);
                        CensusSummaryError.OnNext(null);
                    }
                    else
                    {
                        // On a non-success status only the error stream changes. The items stream
                        // keeps its previous value, so the last good list remains visible
                        // alongside the message.
                        CensusSummaryErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    CensusSummaryErrorState(e);
                }

                // The loader is set to false on both the success and the error path, so the
                // spinner clears either way. The stream-level onError path does the same.
                CensusSummaryLoader.OnNext(false);
            }, e => { CensusSummaryErrorState(e); CensusSummaryLoader.OnNext(false); });
        }
        /// <summary>
        /// Follows the same flow as LoadCensusSummary, except that the resident list is sorted
        /// before it is published.
        /// </summary>
        public void LoadCensusByResidents(DateTime startDate, DateTime endDate)
        {
            CensusByResidentLoader.OnNext(true);

            HttpClientService.Rest().GetCensusByResident(startDate, endDate).Subscribe(result =>
            {
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        // OrderBy sorts ascending by the name string's default comparison. It is a
                        // stable sort, so residents with equal names keep the server's order.
                        CensusByResidentItems.OnNext(result.Content.OrderBy(res => res.FullName).ToList());
                        CensusByResidentError.OnNext(null);
                    }
                    else
                    {
                        CensusByResidentErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    CensusByResidentErrorState(e);
                }

                CensusByResidentLoader.OnNext(false);
            }, e => { CensusByResidentErrorState(e); CensusByResidentLoader.OnNext(false); });
        }
        public void LoadAdmissionsByResidents(DateTime startDate, DateTime endDate)
        {
            AdmissionsByResidentLoader.OnNext(true);

            HttpClientService.Rest().GetAdmissionsByResident(startDate, endDate).Subscribe(result =>
            {
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        // Newest FullDate comes first, then residents are ordered by name within a
                        // date. For example, (Jan 3, Lee), (Jan 5, Kim) and (Jan 3, Ames) are
                        // published as Kim, Ames, Lee.
                        AdmissionsByResidentItems.OnNext(result.Content.OrderByDescending(res => res.FullDate).ThenBy(res => res.ResidentFullName).ToList());
                        AdmissionsByResidentError.OnNext(null);
                    }
                    else
                    {
                        AdmissionsByResidentErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    AdmissionsByResidentErrorState(e);
                }

                AdmissionsByResidentLoader.OnNext(false);
            }, e => { AdmissionsByResidentErrorState(e); AdmissionsByResidentLoader.OnNext(false); });
        }
        /// <summary>
        /// Follows the same flow and uses the same ordering as LoadAdmissionsByResidents, but
        /// publishes to the discharges streams.
        /// </summary>
        public void LoadDischargesByResidents(DateTime startDate, DateTime endDate)
        {
            DischargesByResidentLoader.OnNext(true);

            HttpClientService.Rest().GetDischargesByResident(startDate, endDate).Subscribe(result =>
            {
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        // Newest FullDate first, with ties broken by ResidentFullName ascending,
                        // exactly as for admissions.
                        DischargesByResidentItems.OnNext(result.Content.OrderByDescending(res => res.FullDate).ThenBy(res => res.ResidentFullName).ToList());
                        DischargesByResidentError.OnNext(null);
                    }
                    else
                    {
                        DischargesByResidentErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    DischargesByResidentErrorState(e);
                }

                DischargesByResidentLoader.OnNext(false);
            }, e => { DischargesByResidentErrorState(e); DischargesByResidentLoader.OnNext(false); });
        }

        /// <summary>
        /// Follows the same flow as LoadCensusSummary. The payer list is published in the order the
        /// server returned it.
        /// </summary>
        public void LoadCensusByPayer(DateTime startDate, DateTime endDate)
        {
            CensusByPayerLoader.OnNext(true);

            HttpClientService.Rest().GetCensusByPayer(startDate, endDate).Subscribe(result =>
            {
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        CensusByPayerItems.OnNext(result.Content);
                        CensusByPayerError.OnNext(null);
                    }
                    else
                    {
                        CensusByPayerErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    CensusByPayerErrorState(e);
                }

                CensusByPayerLoader.OnNext(false);
            }, e => { CensusByPayerErrorState(e); CensusByPayerLoader.OnNext(false); });
        }

        /// <summary>
        /// Takes no date range; the trend request is made without parameters. Otherwise it follows
        /// the same loader, items and error sequence as the other loads.
        /// </summary>
        public void LoadCensusTrend()
        {
            CensusTrendLoader.OnNext(true);

            HttpClientService.Rest().GetCensusTrend().Subscribe(result =>
            {
                try
                {
                    if (result.IsSuccessStatusCode)
                    {
                        CensusTrendItems.OnNext(result.Content);
                        CensusTrendError.OnNext(null);
                    }
                    else
                    {
                        CensusTrendErrorState(result.Error);
                    }
                }
                catch (ApiException e)
                {
                    CensusTrendErrorState(e);
                }

                CensusTrendLoader.OnNext(false);
            }, e => { CensusTrendErrorState(e); CensusTrendLoader.OnNext(false); });
        }
        /// <summary>
        /// Follows the same flow, but the result goes to a non-replaying Subject, so only views
        /// already subscribed receive the list.
        /// </summary>
        public void LoadHospitalTransfers(DateTime startDate, DateTime endDate)
        {
            HospitalTransfersLoader.OnNext(true);

            HttpClientService.Rest().GetHospitalTransfers(startDate, endDate).Subscribe(hospitalTransfersResult =>
            {
                try
                {
                    if (hospitalTransfersResult.IsSuccessStatusCode)
                    {
                        // Newest DateOfTransfer first, with ties broken by ResidentFullName
                        // ascending, matching the admissions and discharges order.
                        var transfers = hospitalTransfersResult.Content.OrderByDescending(x => x.DateOfTransfer).ThenBy(x => x.ResidentFullName).ToList();

                        HospitalTransfersItems.OnNext(transfers);
                        HospitalTransfersError.OnNext(null);
                    }
                    else
                    {
                        HospitalTransfersErrorState(hospitalTransfersResult.Error);
                    }
                }
                catch (ApiException e)
                {
                    HospitalTransfersErrorState(e);
                }

                // Runs after both branches, so the loader ends false whether the transfers were
                // published or an error was set.
                HospitalTransfersLoader.OnNext(false);
            }, e => { HospitalTransfersErrorState(e); HospitalTransfersLoader.OnNext(false); });
        }

        /// <summary>
        /// Called from three places in LoadCensusSummary: a non-success result, a caught
        /// ApiException and the stream's onError. It reports the failure and publishes a message
        /// but never touches the items stream.
        /// </summary>
        private void CensusSummaryErrorState(Exception e)
        {
            // The attributes are read from static App properties when the failure happens. They
            // reflect the user and facility selected at that point, not when the load began.
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Census Summary info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            // Records the exception as a handled error with these properties attached, then
            // execution continues on to publish the message.
            Crashes.TrackError(e, attr);

            // This text matches the Message attribute above, so a reported error can be matched to
            // what the view displayed.
            CensusSummaryError.OnNext("No Census Summary info");
        }

        /// <summary>
        /// Works the same way as CensusSummaryErrorState, but tags and publishes the resident
        /// census message.
        /// </summary>
        private void CensusByResidentErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Census Resident info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            CensusByResidentError.OnNext("No Census Resident info");
        }

        /// <summary>
        /// Works the same way as the other helpers, for the admissions report. The admissions list
        /// stream is left as it was, so it may still be null if no load has succeeded yet.
        /// </summary>
        private void AdmissionsByResidentErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Admissions Resident info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            AdmissionsByResidentError.OnNext("No Admissions Resident info");
        }

        /// <summary>
        /// Works the same way as the other helpers, for the discharges report. As with admissions,
        /// the list stream is left as it was, so it may still be null.
        /// </summary>
        private void DischargesByResidentErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Discharges Resident info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            DischargesByResidentError.OnNext("No Discharges Resident info");
        }

        /// <summary>
        /// Works the same way as the other helpers, for the payer report. The payer list keeps its
        /// last published value.
        /// </summary>
        private void CensusByPayerErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Census Payer info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            CensusByPayerError.OnNext("No Census Payer info");
        }

        /// <summary>
        /// Works the same way as the other helpers, for the trend report. It is reached from the
        /// parameterless trend load.
        /// </summary>
        private void CensusTrendErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Census Trend info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            CensusTrendError.OnNext("No Census Trend info");
        }

        /// <summary>
        /// Works the same way as the other helpers, for hospital transfers. Because the transfers
        /// items stream does not replay, a view that subscribes after this runs sees the error
        /// message but no earlier list.
        /// </summary>
        private void HospitalTransfersErrorState(Exception e)
        {
            var attr = new Dictionary<string, string>
            {
                {"Message", "No Hospital Transfers info"},
                {"Username", App.Username},
                {"TenantId", App.TenantId},
                {"Client", App.ClientCode},
                {"SelectedFacility", App.SelectedFacility}
            };
            Crashes.TrackError(e, attr);

            // The loader is not changed here. LoadHospitalTransfers sets it to false after calling
            // this helper, on both of its failure paths.
            HospitalTransfersError.OnNext("No Hospital Transfers info");
        }
    }
}
