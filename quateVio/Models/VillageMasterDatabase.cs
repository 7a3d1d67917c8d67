/*
 * Wraps one SQLite connection for the VillageMaster table: the constructor gets it through the
 * platform dependency service and creates the table, then callers run raw queries, inserts and
 * deletes on it. Each delete or insert method returns the literal "success".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace quateVio.Models
{
	class VillageMasterDatabase
	{
		private SQLite.SQLiteConnection conn;

		public VillageMasterDatabase()
		{
			conn = DependencyService.Get<ISQLite>().GetConnection();
			// Creating the table here means every later query can assume VillageMaster exists.
			conn.CreateTable<VillageMaster>();
		}

		public IEnumerable<VillageMaster> GetVillageMaster(string Querryhere)
		{
			return (from i in conn.Query<VillageMaster>(Querryhere) select i).ToList();
		}

		public IEnumerable<VillageMaster> GetVillageMasterCustom(string Querryhere, string[] array)
		{
			// Each array element binds, in order, to one ? placeholder in the query.
			return (from i in conn.Query<VillageMaster>(Querryhere, array) select i).ToList();
		}

		public string AddVillageMaster(VillageMaster service)
		{
			conn.Insert(service);
			return "success";
		}



		public string DeleteVillageMaster()
		{
			conn.Query<VillageMaster>("delete from VillageMaster");
			return "success";
		}
		public String CustomDeleteVillageMaster(string discode)
		{
			// A null code binds as an empty string, not NULL, so it only matches rows whose
			// districtcode is "".
			conn.Query<VillageMaster>("delete from VillageMaster where districtcode=?", discode ?? "");
			return "success";
		}
		public String CustomdeleteVillageMasterdisteh(string discode, string tehcode)
		{
			conn.Query<VillageMaster>("delete from VillageMaster where districtcode=? and tehsilcode=?", discode ?? "", tehcode ?? "");
			return "success";
		}
	}
}
