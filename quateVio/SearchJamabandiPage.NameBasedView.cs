/*
 * Handles the name-based part of the jamabandi search page: viewing the records of a chosen owner
 * and downloading the family shajra. The view handler reads the owner's comma-separated holdings
 * from the local ownername table. It turns each entry into a jamabandi type, khewat, khatauni and
 * khasra codes and a KKKF key, then checks savejamabandi for a matching saved criterion. If one
 * exists, the user chooses between viewing the saved data and downloading again; otherwise each
 * holding and a Family-level row are saved before fetching. Parsing writes to shared page fields
 * that the later queries, the service call and the navigation read, so the steps depend on running
 * in this order.
 */
using quateVio.Models;
using quateVio.WebApi;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace quateVio
{
    public partial class SearchJamabandiPage : ContentPage
    {

        /// <summary>
        /// Reads the selected owner's holdings and looks for a saved criterion matching them. If
        /// one exists it offers the saved data or a fresh download; if not, it saves the criterion
        /// and downloads. The owner record decides only whether a saved row exists and which rows
        /// get saved; the service call and the viewer use the codes taken from the picker
        /// selection.
        /// </summary>
        async void btn_viewjamabandinamebased_Clicked(object sender, EventArgs e)
        {
            // The success paths below open the viewer only while clickedfrom contains "V", so
            // setting it here lets this handler navigate.
            clickedfrom = "V";
            // The owner name goes through SqlText before being spliced into the query; only the
            // first returned row is used below.
            ownerNamelist = ownerNameDatabase.GetOwnerName("Select khewats from ownername where name='" + SqlText(namebaseownername) + "'").ToList();
            // With no owner row, the code fields keep whatever values they held before this call,
            // and the saved-record lookup below uses them as they are.
            if (ownerNamelist.Any()) {
                string ownerkhewats = ownerNamelist.ElementAt(0).khewats;
                // A list without commas yields a one-element array, which the else branch handles.
                string[] khewatsnumber = ownerkhewats.Split(',');
                if (khewatsnumber.Length > 1)
                {
                    // Every iteration overwrites the same shared fields, so after the loop they
                    // describe only the last entry, and that entry alone decides the saved-record
                    // lookup.
                    for (int j = 0; j < khewatsnumber.Length; j++)
                    {
                        // The bracket test comes first, so an entry holding both "(" and "/" is
                        // treated as a Khatauni.
                        if (khewatsnumber[j].Contains("("))
                        {
                            namebasejamabanditype = "Khatauni";
                            // Splitting on both brackets turns "5(7)" into "5", "7" and "", so
                            // element 1 is "7" and the code becomes "700". The "(" test above
                            // guarantees that element 1 exists.
                            khatonicode = khewatsnumber[j].Split('(', ')')[1].Trim() + "00";
                            // "9999" fills the codes that don't apply to this type, since all
                            // three codes travel together to the service and into saved rows.
                            khewatcode = "9999";
                            khasracode = "9999";
                            // Removing the last two characters drops the "00" just appended, so
                            // "700" gives the key "7".
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }
                        else if (khewatsnumber[j].Contains("/"))
                        {
                            // Only the text before the first slash is taken here.
                            string before_slash = khewatsnumber[j].Split('/')[0].Trim();
                            khewatsnumber[j] = khewatsnumber[j].Substring(khewatsnumber[j].IndexOf("/") + 1);
                            // Example "12/3": 12 * 100 + 3 = 1203. int.Parse throws
                            // FormatException if either side is not a whole number, including an
                            // entry with a second slash such as "12/3/4", whose right part is
                            // "3/4".
                            int sum = (int.Parse(before_slash) * 100) + (int.Parse(khewatsnumber[j].Trim()));
                            namebasejamabanditype = "Khewat";
                            khewatcode = sum.ToString();
                            khatonicode = "9999";
                            khasracode = "9999";
                            // As in the single-entry case, KKKF is the combined code, e.g. "1203"
                            // for "12/3".
                            namebasekkkfvalues = khewatcode;
                        }
                        else
                        {

                            namebasejamabanditype = "Khewat";
                            // An entry " 12" becomes "1200".
                            khewatcode = khewatsnumber[j].Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            // Unlike the single-entry case, the key is the raw entry with every
                            // space removed, inner ones included, so " 12" gives "12".
                            namebasekkkfvalues = khewatsnumber[j].Replace(" ", "");
                        }
                    }
                }
                else
                {
                    // The sole entry goes through the same three rules as the loop.
                    string khewatsnumberelse = khewatsnumber[0];
                    if (khewatsnumberelse.Contains("("))
                    {
                        namebasejamabanditype = "Khatauni";
                        khatonicode = khewatsnumber[0].Split('(', ')')[1].Trim() + "00";
                        khewatcode = "9999";
                        khasracode = "9999";
                        namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                    }
                    else if (khewatsnumberelse.Contains("/"))
                    {
                        string before_slash = khewatsnumberelse.Split('/')[0].Trim();
                        khewatsnumberelse = khewatsnumberelse.Substring(khewatsnumberelse.IndexOf("/") + 1);
                        int sum = (int.Parse(before_slash) * 100) + (int.Parse(khewatsnumberelse.Trim()));
                        namebasejamabanditype = "Khewat";
                        khewatcode = sum.ToString();
                        khatonicode = "9999";
                        khasracode = "9999";
                        namebasekkkfvalues = khewatcode;
                    }
                    else
                    {
                        namebasejamabanditype = "Khewat";
                        // An entry "12" gives "1200".
                        khewatcode = khewatsnumber[0].Trim() + "00";
                        khatonicode = "9999";
                        khasracode = "9999";
                        // Only the "00" appended above is dropped.
                        namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                    }

                }
            }


            // Network state is read once here and reused by every branch below, including after
            // the awaited prompt, so a change while the prompt is open is not seen.
            var currentnamebasenetworkaccess = Connectivity.NetworkAccess;
            // The Family condition keeps rows saved for another family with the same village,
            // year, KKKF and type from counting as a match.
            String wherenamebased = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(namebasekkkfvalues) + "' and JamabandiType = '" + SqlText(namebasejamabanditype) + "' and Family ='" + SqlText(Familyid) + "'";
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + wherenamebased).ToList();
            if (saveJamabandilist.Any())
            {
                // The save-criteria panel is shown as soon as a saved criterion is found, before
                // the user chooses an action.
                stack_savecriteria.IsVisible = true;
                // PortDate is the text the save methods write in dd-MM-yyyy HH:mm:ss form; the
                // prompt shows it to say when the criterion was saved.
                string portdatenamebase = saveJamabandilist.ElementAt(0).PortDate;
                // Choosing cancel returns the cancel label and dismissing the sheet null, read as
                // "", which contain neither option, so the handler then does nothing.
                var whatToDonamebased = await DisplayActionSheet(App.GetLabelByKey("jamalredydown") + portdatenamebase + ".\n" + App.GetLabelByKey("doyou"), App.GetLabelByKey("cancel"), null, App.GetLabelByKey("viewsaved"), App.GetLabelByKey("downloadagain")) ?? "";

                // The picker selection replaces the codes derived from the owner record. An item
                // "<khewat label> 12" gives khewatcode "1200" and KKKF "12", "12/3" gives 1203 and
                // KKKF "12/3". Any other item is treated as a Khatauni and must contain a
                // parenthesised number.
                string selectedItemFromSavedRecord = picker_namebasejambandi.SelectedItem.ToString().Trim();
                // The khewat label comes from App.GetLabelByKey, so this test works only while
                // picker items use the same localised label text. This override runs before the
                // chosen action is checked, so cancelling the sheet still leaves the fields set
                // from the picker.
                if (selectedItemFromSavedRecord.Contains(App.GetLabelByKey("khewat")))
                {
                    namebasejamabanditype = "Khewat";
                    // "Khewat 12" loses its label to become "12" and then gains "00", giving
                    // "1200".
                    khewatcode = selectedItemFromSavedRecord.Replace(App.GetLabelByKey("khewat"), "").Trim() + "00";
                    khatonicode = "9999";
                    khasracode = "9999";
                    // Dropping the "00" gives back "12", or "12/3" for a slashed item.
                    namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                    if (namebasekkkfvalues.Contains("/"))
                    {
                        // The key is split again on the slash; int.Parse throws if either part is
                        // not a whole number.
                        khewatcode = ((int.Parse(namebasekkkfvalues.Split('/')[0]) * 100) + int.Parse(namebasekkkfvalues.Split('/')[1])).ToString();
                    }
                }
                else
                {
                    // Any item without the khewat label lands here.
                    namebasejamabanditype = "Khatauni";
                    khatonicode = selectedItemFromSavedRecord.Replace(App.GetLabelByKey("Khatauni"), "").Trim();
                    khatonicode = khatonicode.Split('(', ')')[1].Trim() + "00";
                    khewatcode = "9999";
                    khasracode = "9999";
                    // A code of "700" gives the key "7".
                    namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                }

                // Viewing saved data tries the local viewjamabandi cache first and calls the
                // service only when the cache holds nothing for this key.
                if (whatToDonamebased.Contains(App.GetLabelByKey("viewsaved")))
                {
                    // Unlike the saved-criterion check, this key has no Family condition, so
                    // cached rows match on location, year, KKKF and type alone.
                    string whereviewjamname = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(namebasekkkfvalues) + "' and JamabandiType = '" + SqlText(namebasejamabanditype) + "'";
                    viewJamabandilist = viewJamabandiDatabase.GetViewJamabandi("Select * from viewjamabandi where " + whereviewjamname).ToList();
                    if (viewJamabandilist.Any())
                    {
                        // The viewer receives the same six values used for the cache lookup.
                        await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                    }
                    else
                    {
                        // With no cached rows and no Internet, the user gets only the nointernet
                        // alert.
                        if (currentnamebasenetworkaccess == NetworkAccess.Internet)
                        {
                            HitServices service = new HitServices();
                            // The overlay stays visible for the whole awaited call and is hidden
                            // before the result is checked.
                            Loading_activity.IsVisible = true;
                            lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                            // Only a result of 200 counts as success; any other value ends with
                            // the noservice alert and no navigation.
                            int result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode, namebasekkkfvalues);
                            Loading_activity.IsVisible = false;
                            if (result == 200)
                            {
                                // clickedfrom was set to "V" at the top of this handler, so this
                                // check passes unless the field was changed while the call was
                                // awaited.
                                if (clickedfrom.Contains("V"))
                                {
                                    await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                                }
                            }
                            else
                            {
                                await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                            }

                        }
                        else
                        {
                            // Offline requests end with the same alert as in the other branches.
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                        }
                    }
                }
                else if(whatToDonamebased.Contains(App.GetLabelByKey("downloadagain"))) 
                {
                    // Downloading again skips the cache and fetches whenever Internet is
                    // available.
                    if (currentnamebasenetworkaccess == NetworkAccess.Internet)
                    {
                        HitServices service = new HitServices();
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        int result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode, namebasekkkfvalues);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            if (clickedfrom.Contains("V"))
                            {
                               await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                            }
                        }
                        else
                        {
                            // Any result other than 200 leaves the user on this page with the
                            // noservice alert.
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                        }

                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                    }
                }   

            }
            else
            {
                // With no saved criterion, the owner row is read again, every entry is saved, a
                // Family row is saved, and then the data is fetched.
                ownerNamelist = ownerNameDatabase.GetOwnerName("Select khewats from ownername where name='" + SqlText(namebaseownername) + "'").ToList();
                // Without an owner row, nothing is saved or fetched and no message is shown.
                if (ownerNamelist.Any())
                {
                    string ownerkhewats = ownerNamelist.ElementAt(0).khewats;
                    string[] khewatsnumber = ownerkhewats.Split(',');
                    if (khewatsnumber.Length > 1)
                    {
                        // Here every entry is saved in turn, whereas the first pass kept only the
                        // last one.
                        for (int j = 0; j < khewatsnumber.Length; j++)
                        {
                            if (khewatsnumber[j].Contains("("))
                            {
                                namebasejamabanditype = "Khatauni";
                                khatonicode = khewatsnumber[j].Split('(', ')')[1].Trim() + "00";
                                khewatcode = "9999";
                                khasracode = "9999";
                                namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                            }
                            else if (khewatsnumber[j].Contains("/"))
                            {
                                string before_slash = khewatsnumber[j].Split('/')[0].Trim();
                                khewatsnumber[j] = khewatsnumber[j].Substring(khewatsnumber[j].IndexOf("/") + 1);
                                int sum = (int.Parse(before_slash) * 100) + (int.Parse(khewatsnumber[j].Trim()));
                                namebasejamabanditype = "Khewat";
                                khewatcode = sum.ToString();
                                khatonicode = "9999";
                                khasracode = "9999";
                                namebasekkkfvalues = khewatcode;
                            }
                            else
                            {
                                namebasejamabanditype = "Khewat";
                                khewatcode = khewatsnumber[j].Trim() + "00";
                                khatonicode = "9999";
                                khasracode = "9999";
                                // As in the first pass, the key is the entry with all spaces
                                // removed.
                                namebasekkkfvalues = khewatsnumber[j].Replace(" ", "");
                            }

                            // Called with the same key and type as the save that follows, and
                            // before it.
                            deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);
                            // Replaces the saved row for this entry, so a later view request finds
                            // it through the saved-criterion check.
                            saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                        }
                    }
                    else
                    {
                        string khewatsnumberelse = khewatsnumber[0];
                        if (khewatsnumberelse.Contains("("))
                        {
                            namebasejamabanditype = "Khatauni";
                            khatonicode = khewatsnumber[0].Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }
                        else if (khewatsnumberelse.Contains("/"))
                        {
                            string before_slash = khewatsnumberelse.Split('/')[0].Trim();
                            khewatsnumberelse = khewatsnumberelse.Substring(khewatsnumberelse.IndexOf("/") + 1);
                            int sum = (int.Parse(before_slash) * 100) + (int.Parse(khewatsnumberelse.Trim()));
                            namebasejamabanditype = "Khewat";
                            khewatcode = sum.ToString();
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode;
                        }
                        else
                        {
                            namebasejamabanditype = "Khewat";
                            khewatcode = khewatsnumber[0].Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                        }
                        // The single entry gets the same delete-then-save pair as each loop entry.
                        deletenamebasedjamabndikk(namebasekkkfvalues, namebasejamabanditype);
                        saveselectionkhewatsnamebased(khewatcode, khatonicode, khasracode, namebasekkkfvalues, namebasejamabanditype);
                    }


                    // The Family row uses Familyid as its KKKF and the fixed type 'Family', the
                    // same key the shajra download handler checks.
                    string whereOld = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(Familyid) + "' and JamabandiType ='Family'";
                    saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + whereOld).ToList();
                    if (saveJamabandilist.Any())
                    {
                        // The old Family row is removed before the new one is added, so a single
                        // row for this key remains afterwards.
                        saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + whereOld);
                    }
                    SaveJamabandi saveJamabandi = new SaveJamabandi();
                    // A district must be selected: SelectedIndex is -1 without one, and the Items
                    // indexer then throws.
                    var districtnamenamebased = picker_district.Items[picker_district.SelectedIndex];
                    saveJamabandi.DistrictCode = districtcode;
                    saveJamabandi.DistrictName = districtnamenamebased;
                    saveJamabandi.TehsilCode = tehsilcode;
                    saveJamabandi.TehsilName = editor_tehsil.Text;
                    saveJamabandi.VillageCode = villagecode;
                    saveJamabandi.VillageName = editor_Village.Text;
                    saveJamabandi.Jyear = jamyear;
                    // The Family row sets no khewat, khatauni or khasra codes, only the family as
                    // its key.
                    saveJamabandi.KKKF = Familyid;
                    saveJamabandi.JamabandiType = "Family";
                    saveJamabandi.Family = Familyid;
                    saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;
                    // Local time is stored as text; in a .NET custom format, ":" is the culture's
                    // time separator and "-" is a literal.
                    saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                    saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                    saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                    saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
                    saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                  
                    // The rows above are written even offline; only the fetch needs Internet.
                    if (currentnamebasenetworkaccess == NetworkAccess.Internet)
                    {
                        clickedfrom = "V";
                        // This applies the same picker override as the saved-criterion branch.
                        // SelectedItem must be set, otherwise ToString is called on null and
                        // throws.
                        string selectedItemFromSavedRecord = picker_namebasejambandi.SelectedItem.ToString().Trim();
                        if (selectedItemFromSavedRecord.Contains(App.GetLabelByKey("khewat")))
                        {
                            namebasejamabanditype = "Khewat";
                            khewatcode = selectedItemFromSavedRecord.Replace(App.GetLabelByKey("khewat"), "").Trim() + "00";
                            khatonicode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khewatcode.Remove(khewatcode.Length - 2);
                            if (namebasekkkfvalues.Contains("/"))
                            {
                                khewatcode = ((int.Parse(namebasekkkfvalues.Split('/')[0]) * 100) + int.Parse(namebasekkkfvalues.Split('/')[1])).ToString();
                            }
                        }
                        else
                        {
                            namebasejamabanditype = "Khatauni";
                            khatonicode = selectedItemFromSavedRecord.Replace(App.GetLabelByKey("Khatauni"), "").Trim();
                            khatonicode = khatonicode.Split('(', ')')[1].Trim() + "00";
                            khewatcode = "9999";
                            khasracode = "9999";
                            namebasekkkfvalues = khatonicode.Remove(khatonicode.Length - 2);
                        }

                        HitServices service = new HitServices();
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingjam");
                        // Fetching and handling the outcome work the same way as on the
                        // download-again path.
                        int result = await service.GetViewJamabandi(districtcode, tehsilcode, villagecode, jamyear, namebasejamabanditype, khewatcode, khatonicode, khasracode, namebasekkkfvalues);
                        Loading_activity.IsVisible = false;
                        if (result == 200)
                        {
                            if (clickedfrom.Contains("V"))
                            {
                                await Navigation.PushAsync(new ViewJamabandiPage(districtcode, tehsilcode, villagecode, jamyear, namebasekkkfvalues, namebasejamabanditype));
                            }
                        }
                        else
                        {
                            await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("noservice"), App.GetLabelByKey("close"));
                        }

                    }
                    else
                    {
                        // Offline, the saved rows remain, so the next view request finds a saved
                        // criterion for this owner.
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                    }
                }
            }

        }

        /// <summary>
        /// Replaces the saved row for one holding. Every row matching the full key, family
        /// included, is deleted, and one new row with the given codes and a fresh PortDate is
        /// added. Location codes, Familyid, the district picker and the owner editor are read from
        /// page state, so a district must be selected.
        /// </summary>
        private void saveselectionkhewatsnamebased(string khewats, string khatoni, string khasra, string kkk, string jamtype)
        {
            String wherekk = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(kkk) + "' and JamabandiType = '" + SqlText(jamtype) + "' and Family ='" + SqlText(Familyid) + "'";
            // The delete condition is the one the view handler uses to detect a saved criterion,
            // so the row added below is what that check will find.
            saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + wherekk);

            SaveJamabandi saveJamabandi = new SaveJamabandi();
            var districtnamenamebased = picker_district.Items[picker_district.SelectedIndex];
            saveJamabandi.DistrictCode = districtcode;
            saveJamabandi.DistrictName = districtnamenamebased;
            saveJamabandi.TehsilCode = tehsilcode;
            saveJamabandi.TehsilName = editor_tehsil.Text;
            saveJamabandi.VillageCode = villagecode;
            saveJamabandi.VillageName = editor_Village.Text;
            saveJamabandi.Jyear = jamyear;
            saveJamabandi.KhewatCode = khewats;
            saveJamabandi.KhatauniCode = khatoni;
            saveJamabandi.KhasraCode = khasra;
            saveJamabandi.KKKF = kkk;
            saveJamabandi.JamabandiType = jamtype;
            saveJamabandi.Family = Familyid;
            saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;
            saveJamabandi.searchedthroughpagename = searchedthroughpagename;
            saveJamabandi.searchedthroughreport = searchedthroughreporttype;
            saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
            saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
            saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);

        }


        /// <summary>
        /// Downloads the family shajra through the service and records it as a Family row keyed by
        /// Familyid. When a Family row already exists, the user is asked first, and answering "No"
        /// does nothing.
        /// </summary>
        async void btn_downloadshajranamebased_Clicked(object sender, EventArgs e)
        {
           
            HitServices service = new HitServices();
            var currentnamebasenetworkaccess = Connectivity.NetworkAccess;
            // The view handler writes its Family row under this same key, so saving through either
            // handler makes the prompt below appear.
            String whereFam = " DistrictCode = '" + SqlText(districtcode) + "' and TehsilCode = '" + SqlText(tehsilcode) + "' and VillageCode = '" + SqlText(villagecode) + "' and Jyear = '" + SqlText(jamyear) + "' and KKKF = '" + SqlText(Familyid) + "' and JamabandiType ='Family'";
            saveJamabandilist = saveJamabandiDatabase.GetSaveJamabandi("Select * from savejamabandi where " + whereFam).ToList();
            if (saveJamabandilist.Any())
            {
                var portdatenamebasedshajra = saveJamabandilist.ElementAt(0).PortDate;
                // DisplayAlert returns true only for "Yes".
                var alreadysaveshajra = await DisplayAlert(App.GetLabelByKey("appname"), "Criteria Already Saved under 'Saved Records' on " + portdatenamebasedshajra + ". Do you want to download again.", "Yes", "No");
                if (alreadysaveshajra)
                {
                    if (currentnamebasenetworkaccess == NetworkAccess.Internet)
                    {
                        // The save-criteria panel is shown before the fetch starts.
                        stack_savecriteria.IsVisible = true;
                        Loading_activity.IsVisible = true;
                        lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                        // The call's result is not examined; the saved row is rewritten once the
                        // awaited call completes.
                        await service.GetShjaraPDFurl(districtcode, tehsilcode, villagecode, jamyear,Familyid);
                        Loading_activity.IsVisible = false;
                        // The old Family row is deleted only after the fetch, then added again
                        // with the current PortDate.
                        saveJamabandiDatabase.DeleteCustomSaveJamabandi("delete from SaveJamabandi where " + whereFam);
                        SaveJamabandi saveJamabandi = new SaveJamabandi();
                        var districtnamenamebasedshajra = picker_district.Items[picker_district.SelectedIndex];
                        saveJamabandi.DistrictCode = districtcode;
                        saveJamabandi.DistrictName = districtnamenamebasedshajra;
                        saveJamabandi.TehsilCode = tehsilcode;
                        saveJamabandi.TehsilName = editor_tehsil.Text;
                        saveJamabandi.VillageCode = villagecode;
                        saveJamabandi.VillageName = editor_Village.Text;
                        saveJamabandi.Jyear = jamyear;
                        saveJamabandi.KKKF = Familyid;
                        saveJamabandi.JamabandiType = "Family";
                        saveJamabandi.Family = Familyid;
                        saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;
                        saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                        saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                        saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                        saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
                        saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                    }
                    else
                    {
                        await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                    }
                }
            }
            else
            {
                // No earlier Family row exists, so the new one is added without a delete.
                if (currentnamebasenetworkaccess == NetworkAccess.Internet)
                {
                    stack_savecriteria.IsVisible = true;
                    Loading_activity.IsVisible = true;
                    lbl_PleaseWait.Text = App.GetLabelByKey("plswait") + "\n" + App.GetLabelByKey("Fetchingpdf");
                    // As on the re-download path, the result is not examined before saving.
                    await service.GetShjaraPDFurl(districtcode, tehsilcode, villagecode, jamyear, Familyid);
                    Loading_activity.IsVisible = false;
                    SaveJamabandi saveJamabandi = new SaveJamabandi();
                    var districtnamenamebasedshajra = picker_district.Items[picker_district.SelectedIndex];
                    saveJamabandi.DistrictCode = districtcode;
                    saveJamabandi.DistrictName = districtnamenamebasedshajra;
                    saveJamabandi.TehsilCode = tehsilcode;
                    saveJamabandi.TehsilName = editor_tehsil.Text;
                    saveJamabandi.VillageCode = villagecode;
                    saveJamabandi.VillageName = editor_Village.Text;
                    saveJamabandi.Jyear = jamyear;
                    saveJamabandi.KKKF = Familyid;
                    saveJamabandi.JamabandiType = "Family";
                    saveJamabandi.Family = Familyid;
                    saveJamabandi.OwnerName = editor_namebaseshajravalues.Text;
                    saveJamabandi.PortDate = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss");
                    saveJamabandi.searchedthroughpagename = searchedthroughpagename;
                    saveJamabandi.searchedthroughreport = searchedthroughreporttype;
                    saveJamabandi.searchedthroughoption = searchedthroughoptiontype;
                    saveJamabandiDatabase.AddSaveJamabandi(saveJamabandi);
                }
                else
                {
                    await DisplayAlert(App.GetLabelByKey("appname"), App.GetLabelByKey("nointernet"), App.GetLabelByKey("close"));
                }
            }
        }
 

        /// <summary>
        /// Only hides the popup; no saved rows or fields change.
        /// </summary>
        private void popupnamebaseshajraCancel_Clicked(object sender, EventArgs e)
        {
            popupnamebaseshajra.IsVisible = false;
        }
    }
}
