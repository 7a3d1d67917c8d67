/*
 * Each public method asks one endpoint of the land-records service and, through Fetch, hands a 200
 * answer's body to a lambda that replaces a local table's rows with the deserialised list. Lookup
 * tables are stamped in LastUpdated after they are replaced. The record lookups either clear their
 * whole table or, for jamabandi views, only the rows of one record key. The map check and the PDF
 * helpers store their results in preferences, App.mapimagetosave or a pushed ViewPDF_Page instead.
 * Get builds every request from name and value pairs, and Fetch turns all failures into a status
 * code.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using quateVio.Helpers;
using quateVio.Models;
using RestSharp;
using SQLite;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace quateVio.WebApi
{
    /// <summary>
    /// Asks the land-records service at Constants.ServiceUrl and replaces the local rows the pages
    /// then read. Each call returns 200 on success, the HTTP status otherwise, 400 when anything fails.
    /// </summary>
    public class HitServices
    {
        /// <summary>
        /// Replaces the whole district table and stamps it with empty district and tehsil codes.
        /// </summary>
        public Task<int> UpdateDistrict()
        {
            return Fetch(body =>
            {
                DistrictMasterDatabase districtMasterDatabase = new DistrictMasterDatabase();
                // Deserialising comes before the delete, so a body that fails to parse throws into
                // Fetch's catch and the old rows stay.
                List<DistrictMaster> districts = JsonConvert.DeserializeObject<List<DistrictMaster>>(body);
                districtMasterDatabase.DeleteDistrictMaster();
                foreach (DistrictMaster district in districts)
                {
                    districtMasterDatabase.AddDistrictMaster(district);
                }
                Stamp("", "", "DistrictMaster");
                return 200;
            }, "api/districts");
        }

        /// <summary>
        /// Same pattern as UpdateDistrict, for the whole tehsil table.
        /// </summary>
        public Task<int> UpdateTehsil()
        {
            return Fetch(body =>
            {
                TehsilMasterDatabase tehsilMasterDatabase = new TehsilMasterDatabase();
                List<TehsilMaster> tehsils = JsonConvert.DeserializeObject<List<TehsilMaster>>(body);
                tehsilMasterDatabase.DeleteTehsilMaster();
                foreach (TehsilMaster tehsil in tehsils)
                {
                    tehsilMasterDatabase.AddTehsilMaster(tehsil);
                }
                Stamp("", "", "TehsilMaster");
                return 200;
            }, "api/tehsils");
        }

        // tehsilcode "99" fetches every tehsil of the district.
        public Task<int> UpdateVillages(string districtcode, string tehsilcode)
        {
            return Fetch(body =>
            {
                VillageMasterDatabase villageMasterDatabase = new VillageMasterDatabase();
                List<VillageMaster> villages = JsonConvert.DeserializeObject<List<VillageMaster>>(body);
                List<string> tehsils = new List<string>();
                // With "99" every village of the district is deleted, and the tehsils to stamp are
                // taken from the answer. District 05 with villages in tehsils 01, 02 and 01 stamps
                // 05/01 and 05/02 once each.
                if (tehsilcode == "99")
                {
                    villageMasterDatabase.CustomDeleteVillageMaster(districtcode);
                }
                else
                {
                    // For a single tehsil only its villages are removed, and that tehsil is
                    // stamped even when the answer holds no villages.
                    villageMasterDatabase.CustomdeleteVillageMasterdisteh(districtcode, tehsilcode);
                    tehsils.Add(tehsilcode);
                }
                foreach (VillageMaster village in villages)
                {
                    villageMasterDatabase.AddVillageMaster(village);
                    if (tehsilcode == "99" && !tehsils.Contains(village.tehsilcode))
                    {
                        tehsils.Add(village.tehsilcode);
                    }
                }
                foreach (string tehsil in tehsils)
                {
                    Stamp(districtcode, tehsil, "VillageMaster");
                }
                return 200;
            }, "api/villages", "districtcode", districtcode, "tehsilcode", tehsilcode);
        }

        /// <summary>
        /// Clears the whole year table, not just this village's years, and writes no LastUpdated
        /// stamp.
        /// </summary>
        public Task<int> GetJamYear(string districtcode, string tehsilcode, string villagecode)
        {
            return Fetch(body =>
            {
                JamabandiYearMasterDatabase jamabandiYearMasterDatabase = new JamabandiYearMasterDatabase();
                List<JamabandiYearMaster> years = JsonConvert.DeserializeObject<List<JamabandiYearMaster>>(body);
                jamabandiYearMasterDatabase.DeleteJamabandiYearMaster();
                foreach (JamabandiYearMaster year in years)
                {
                    jamabandiYearMasterDatabase.AddJamabandiYearMaster(year);
                }
                return 200;
            }, "api/jamabandiyears", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode);
        }

        /// <summary>
        /// Like GetJamYear, this and the next three lookups empty their whole table before storing
        /// the new list.
        /// </summary>
        public Task<int> GetKhewat(string districtcode, string tehsilcode, string villagecode, string jamyear)
        {
            return Fetch(body =>
            {
                KhewatMasterDatabase khewatMasterDatabase = new KhewatMasterDatabase();
                List<KhewatMaster> khewats = JsonConvert.DeserializeObject<List<KhewatMaster>>(body);
                khewatMasterDatabase.DeleteKhewatMaster();
                foreach (KhewatMaster khewat in khewats)
                {
                    khewatMasterDatabase.AddKhewatMaster(khewat);
                }
                return 200;
            }, "api/khewats", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear);
        }

        public Task<int> GetKhatoni(string districtcode, string tehsilcode, string villagecode, string jamyear)
        {
            return Fetch(body =>
            {
                KhatoniMasterDatabase khatoniMasterDatabase = new KhatoniMasterDatabase();
                List<KhatoniMaster> khatonis = JsonConvert.DeserializeObject<List<KhatoniMaster>>(body);
                khatoniMasterDatabase.DeleteKhatoniMaster();
                foreach (KhatoniMaster khatoni in khatonis)
                {
                    khatoniMasterDatabase.AddKhatoniMaster(khatoni);
                }
                return 200;
            }, "api/khatonis", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear);
        }

        public Task<int> GetKhasra(string districtcode, string tehsilcode, string villagecode, string jamyear)
        {
            return Fetch(body =>
            {
                KhasraMasterDatabase khasraMasterDatabase = new KhasraMasterDatabase();
                List<KhasraMaster> khasras = JsonConvert.DeserializeObject<List<KhasraMaster>>(body);
                khasraMasterDatabase.DeleteKhasraMaster();
                foreach (KhasraMaster khasra in khasras)
                {
                    khasraMasterDatabase.AddKhasraMaster(khasra);
                }
                return 200;
            }, "api/khasras", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear);
        }

        public Task<int> GetShajraNames(string districtcode, string tehsilcode, string villagecode, string jamyear)
        {
            return Fetch(body =>
            {
                OwnerNameDatabase ownerNameDatabase = new OwnerNameDatabase();
                List<OwnerName> owners = JsonConvert.DeserializeObject<List<OwnerName>>(body);
                ownerNameDatabase.DeleteOwnerName();
                foreach (OwnerName owner in owners)
                {
                    ownerNameDatabase.AddOwnerName(owner);
                }
                return 200;
            }, "api/shajranames", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear);
        }

        // searchtype: 1 = name starts with, 2 = ends with, 3 = anywhere. No village or year means all.
        public Task<int> GetOwnerByName(int searchtype, string districtcode, string tehsilcode, string villagecode, string jamyear, string name)
        {
            // The search type is sent as its decimal text, and village or year values that are
            // null go out as empty strings.
            return Fetch(body =>
            {
                SearchByTehsilDatabase searchByTehsilDatabase = new SearchByTehsilDatabase();
                List<SearchByTehsil> owners = JsonConvert.DeserializeObject<List<SearchByTehsil>>(body);
                searchByTehsilDatabase.DeleteSearchByTehsil();
                foreach (SearchByTehsil owner in owners)
                {
                    searchByTehsilDatabase.AddSearchByTehsil(owner);
                }
                return 200;
            }, "api/ownersbyname", "searchtype", searchtype.ToString(), "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear, "name", name);
        }

        /// <summary>
        /// Replaces only this record's rows (the key of the last argument and jamabanditype), since
        /// saved records read the others offline. For a khasra it also asks for its map, since the pages
        /// save a khasra with the map that mapexistsornot and App.mapimagetosave hold.
        /// </summary>
        public async Task<int> GetViewJamabandi(string districtcode, string tehsilcode, string villagecode, string jamyear, string jamabanditype, string khewatcode, string khatonicode, string khasracode, string kkkf)
        {
            // Fetch returns 400 when the lambda throws, for example when a section of the answer
            // is missing.
            int result = await Fetch(body =>
            {
                JObject record = JObject.Parse(body);
                // Returning before the deletes leaves any saved copy of this record as it was when
                // the service has no rows for it.
                if (!record["ViewJamabandi"].Any())
                {
                    return 404;
                }
                ViewJamabandiDatabase viewJamabandiDatabase = new ViewJamabandiDatabase();
                ViewKhewatDatabase viewKhewatDatabase = new ViewKhewatDatabase();
                ViewKhatauniDatabase viewKhatauniDatabase = new ViewKhatauniDatabase();
                ViewKhasraDatabase viewKhasraDatabase = new ViewKhasraDatabase();
                // The four view tables are cleared by key with direct SQL, because the database
                // helpers used for inserting only offer adds here.
                SQLiteConnection conn = DependencyService.Get<ISQLite>().GetConnection();
                string key = " where DistrictCode = ? and TehsilCode = ? and VillageCode = ? and Jyear = ? and KKKF = ? and JamabandiType = ?";
                object[] args = { districtcode, tehsilcode, villagecode, jamyear, kkkf, jamabanditype };
                conn.Execute("delete from ViewJamabandi" + key, args);
                conn.Execute("delete from ViewKhewat" + key, args);
                conn.Execute("delete from ViewKhatauni" + key, args);
                conn.Execute("delete from ViewKhasra" + key, args);
                // The answer's rows are given this request's six key values, so the constructor
                // query of ViewJamabandiPage finds them by the same key.
                foreach (ViewJamabandi jamabandi in record["ViewJamabandi"].ToObject<List<ViewJamabandi>>())
                {
                    jamabandi.DistrictCode = districtcode;
                    jamabandi.TehsilCode = tehsilcode;
                    jamabandi.VillageCode = villagecode;
                    jamabandi.Jyear = jamyear;
                    jamabandi.KKKF = kkkf;
                    jamabandi.JamabandiType = jamabanditype;
                    viewJamabandiDatabase.AddViewJamabandi(jamabandi);
                }
                foreach (ViewKhewat khewat in record["ViewKhewat"].ToObject<List<ViewKhewat>>())
                {
                    khewat.DistrictCode = districtcode;
                    khewat.TehsilCode = tehsilcode;
                    khewat.VillageCode = villagecode;
                    khewat.Jyear = jamyear;
                    khewat.KKKF = kkkf;
                    khewat.JamabandiType = jamabanditype;
                    viewKhewatDatabase.AddViewKhewat(khewat);
                }
                foreach (ViewKhatauni khatauni in record["ViewKhatauni"].ToObject<List<ViewKhatauni>>())
                {
                    khatauni.DistrictCode = districtcode;
                    khatauni.TehsilCode = tehsilcode;
                    khatauni.VillageCode = villagecode;
                    khatauni.Jyear = jamyear;
                    khatauni.KKKF = kkkf;
                    khatauni.JamabandiType = jamabanditype;
                    viewKhatauniDatabase.AddViewKhatauni(khatauni);
                }
                foreach (ViewKhasra khasra in record["ViewKhasra"].ToObject<List<ViewKhasra>>())
                {
                    khasra.DistrictCode = districtcode;
                    khasra.TehsilCode = tehsilcode;
                    khasra.VillageCode = villagecode;
                    khasra.Jyear = jamyear;
                    khasra.KKKF = kkkf;
                    khasra.JamabandiType = jamabanditype;
                    viewKhasraDatabase.AddViewKhasra(khasra);
                }
                return 200;
            }, "api/jamabandi", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear, "jamabanditype", jamabanditype, "khewatcode", khewatcode, "khatonicode", khatonicode, "khasracode", khasracode);
            // Only a successful Khasra record triggers the map check, with kkkf sent as the khasra
            // number. The map result is ignored, so a khasra without a map still returns 200 here.
            if (result == 200 && jamabanditype == "Khasra")
            {
                await Getcheckmapexists(districtcode, tehsilcode, villagecode, jamyear, kkkf);
            }
            return result;
        }

        public Task<string> GetJamabandiPDFurl(string districtcode, string tehsilcode, string villagecode, string jamyear, string jamabanditype, string khewatcode, string khatonicode, string khasracode)
        {
            // The label text becomes the PDF page title; null values for unused codes are sent as
            // empty strings by Get.
            return ShowPDF(App.GetLabelByKey("jamabandi"), "api/jamabandipdf", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear, "jamabanditype", jamabanditype, "khewatcode", khewatcode, "khatonicode", khatonicode, "khasracode", khasracode);
        }

        public Task<string> GetShjaraPDFurl(string districtcode, string tehsilcode, string villagecode, string jamyear, string familyid)
        {
            return ShowPDF(App.GetLabelByKey("shajranasb"), "api/shajrapdf", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear, "familyid", familyid);
        }

        /// <summary>
        /// Sets the preferences mapexistsornot ("True"/"False"), mapstage and ImageAsPerScaleURL and
        /// App.mapimagetosave, which the pages read; 404 when the khasra has no map.
        /// </summary>
        public Task<int> Getcheckmapexists(string districtcode, string tehsilcode, string villagecode, string jamyear, string khasra)
        {
            // Resetting before the request means a failed or map-less check never leaves the
            // previous khasra's map in place.
            Preferences.Set("mapexistsornot", "False");
            App.mapimagetosave = null;
            return Fetch(body =>
            {
                JObject map = JObject.Parse(body);
                // The image is decoded before mapexists is checked, so a value that is not Base64
                // throws and gives 400 instead of 404.
                byte[] image = Convert.FromBase64String(map["mapimage"].ToString());
                // An empty image string decodes to zero bytes and counts as no map, even when
                // mapexists is "True".
                if (map["mapexists"].ToString() != "True" || image.Length == 0)
                {
                    return 404;
                }
                // The image and all three preferences are set only after both checks pass, so they
                // change together.
                App.mapimagetosave = image;
                Preferences.Set("mapexistsornot", "True");
                Preferences.Set("mapstage", map["mapstage"].ToString());
                Preferences.Set("ImageAsPerScaleURL", map["ImageAsPerScaleURL"].ToString());
                return 200;
            }, "api/mapexists", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode, "jyear", jamyear, "khasra", khasra);
        }

        // 200 only with a row stored, since the page then reads the first row.
        public Task<int> ShowDIgitisedVilaagesresult(string districtcode, string tehsilcode, string villagecode)
        {
            return Fetch(body =>
            {
                DigitisedVillagesDetailsDatabase digitisedVillagesDetailsDatabase = new DigitisedVillagesDetailsDatabase();
                List<DigitisedVillagesDetails> details = JsonConvert.DeserializeObject<List<DigitisedVillagesDetails>>(body);
                digitisedVillagesDetailsDatabase.DeleteDigitisedVillagesDetails();
                foreach (DigitisedVillagesDetails detail in details)
                {
                    digitisedVillagesDetailsDatabase.AddDigitisedVillagesDetails(detail);
                }
                // The table is emptied even when the answer is empty, so a 404 leaves no rows
                // behind.
                return details.Any() ? 200 : 404;
            }, "api/digitisedvillage", "districtcode", districtcode, "tehsilcode", tehsilcode, "villagecode", villagecode);
        }

        // query holds name, value pairs.
        static Task<IRestResponse> Get(string resource, string[] query)
        {
            // A new client is made for each request, always against Constants.ServiceUrl.
            RestClient client = new RestClient(Constants.ServiceUrl);
            RestRequest request = new RestRequest(resource, Method.GET);
            // Pairs are read two at a time: query[i] is the parameter name and query[i + 1] is its
            // value.
            for (int i = 0; i < query.Length; i += 2)
            {
                // Null values go out as empty parameters rather than being left off.
                request.AddQueryParameter(query[i], query[i + 1] ?? "");
            }
            return client.ExecuteAsync(request);
        }

        // Gives a 200 answer's body to store, which returns the result; no answer or a throw gives 400.
        static async Task<int> Fetch(Func<string, int> store, string resource, params string[] query)
        {
            try
            {
                IRestResponse response = await Get(resource, query);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // RestSharp reports a request that got no response with status 0, which is
                    // mapped to 400 here; any other status, such as 404 or 500, is passed back
                    // unchanged.
                    return response.StatusCode == 0 ? 400 : (int)response.StatusCode;
                }
                // The lambda decides the final code, so a 200 from the server can still become 404
                // when the body holds nothing to store.
                return store(response.Content);
            }
            catch
            {
                // Network failures, parse errors and errors inside the lambda all end here as 400.
                return 400;
            }
        }

        // Asks for the PDF's address, downloads it and shows it in ViewPDF_Page; returns the address.
        static async Task<string> ShowPDF(string title, string resource, params string[] query)
        {
            try
            {
                IRestResponse response = await Get(resource, query);
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // A non-200 answer is the only case that shows an alert; the exceptions caught
                    // below return null silently.
                    await Application.Current.MainPage.DisplayAlert(App.GetLabelByKey("appname"), "No PDF Found", "OK");
                    return null;
                }
                // The answer is expected to be a JSON object with a url field; a different shape
                // throws and gives null.
                string url = JObject.Parse(response.Content)["url"].ToString();
                // The viewer page opens only when the download yields a non-null result, but the
                // address is returned either way.
                if (await App.DownloadPDF_quatevio(url) != null)
                {
                    await Application.Current.MainPage.Navigation.PushAsync(new ViewPDF_Page(url, title));
                }
                return url;
            }
            catch
            {
                return null;
            }
        }

        // One LastUpdated row per table and district/tehsil, dated yyyy-MM-dd.
        static void Stamp(string districtcode, string tehsilcode, string tablename)
        {
            // Stamps are keyed by district, tehsil and table name; the lookup-table updates pass
            // empty strings for both codes.
            LastUpdatedDatabase lastUpdatedDatabase = new LastUpdatedDatabase();
            // Deleting the old stamp before adding the new one keeps a single row per key, so the
            // latest update replaces the previous date.
            DependencyService.Get<ISQLite>().GetConnection().Execute("delete from LastUpdated where districtcode = ? and tehsilcode = ? and lastupdatedtablename = ?", districtcode, tehsilcode, tablename);
            // Both fields use the same local time, formatted with the invariant culture so the
            // text does not depend on the device's regional settings.
            lastUpdatedDatabase.AddLastUpdated(new LastUpdated
            {
                districtcode = districtcode,
                tehsilcode = tehsilcode,
                lastupdatedtablename = tablename,
                lastupdateddate = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
                lastupdateddatetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)
            });
        }
    }
}
