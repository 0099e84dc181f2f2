/*
 * Stores key/value device settings in a local SQLite file through one shared instance, which the
 * static constructor creates on first use of the class. Every public method is static and goes
 * through me.db, so that single connection is kept for the process lifetime. UpSertDeviceSpec
 * combines ReadDeviceSpecByKeyName with an insert or an update, matching on the unique KeyName
 * rather than on Id.
 */
using zalraLin.AppCode;
using zalraLin.Models;
using zalraLin.SqLiteEntities;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;

namespace zalraLin.SqLiteRepositories
{
    class DeviceSpecsRepository
    {
        private SQLiteConnection db = null;
        protected static DeviceSpecsRepository me;
        static DeviceSpecsRepository()
        {
            if (me == null)
            {
                me = new DeviceSpecsRepository();
            }
        }

        protected DeviceSpecsRepository()
        {
            // The file lives in the Personal folder under StaticUtilities.StaticSharedStorageName.
            // Create makes the file on first run, and CreateTable adds the DeviceSpecs table when
            // it is missing.
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string desiredFile = Path.Combine(folder, StaticUtilities.StaticSharedStorageName);

            if (db == null)
            {
                db = new SQLiteConnection(desiredFile, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.SharedCache);
            }

            db.CreateTable<DeviceSpec>();
        }

        public static int CreateDeviceSpec(DeviceSpec deviceSpec)
        {
            return me.db.Insert(deviceSpec);
        }

        public static DeviceSpec ReadDeviceSpecById(int id)
        {
            // sqlite-net Get throws when no row matches, so a missing id reaches the caller as an
            // exception.
            return me.db.Get<DeviceSpec>(p => p.Id == id);
        }

        public static int UpdateDeviceSpec(DeviceSpec deviceSpec)
        {
            int results = -1;

            try
            {
                // Matches on KeyName, not Id, so only the argument's KeyName and KeyValue matter.
                // Returns the number of rows changed (0 when no such key exists), or -1 if the
                // statement throws.
                results = me.db.Execute("UPDATE DeviceSpecs SET KeyValue = ? WHERE KeyName = ?", deviceSpec.KeyValue, deviceSpec.KeyName);
            }
            catch { }

            return results;
        }

        public static int DeleteDeviceSpec(DeviceSpec deviceSpec)
        {
            return me.db.Delete(deviceSpec);
        }


        public static int UpSertDeviceSpec(string keyName, string keyValue)
        {
            int results = 0;

            // This returns null both when the key is absent and when the lookup throws, and either
            // case leads to an insert.
            DeviceSpec deviceSpecToUpdate = ReadDeviceSpecByKeyName(keyName);

            if (deviceSpecToUpdate == null)
            {
                deviceSpecToUpdate = new DeviceSpec();
                deviceSpecToUpdate.KeyName = keyName;
                deviceSpecToUpdate.KeyValue = keyValue;

                results = CreateDeviceSpec(deviceSpecToUpdate);
            }
            else
            {
                deviceSpecToUpdate.KeyValue = keyValue;
                results = UpdateDeviceSpec(deviceSpecToUpdate);
            }

            return results;
        }

        public static DeviceSpec ReadDeviceSpecByKeyName(string keyName)
        {
            DeviceSpec deviceSpec = null;

            try
            {
                deviceSpec = me.db.Get<DeviceSpec>(p => p.KeyName == keyName);
            }
            catch { }

            return deviceSpec;
        }

        public static List<DeviceSpec> QueryDeviceSpecs(string qry)
        {
            // Stays null on any query error, so a null return differs from an empty list, which
            // means no rows matched.
            List<DeviceSpec> lst = null;

            try
            {
                lst = me.db.Query<DeviceSpec>(qry);

            }
            catch { }

            return lst;
        }
    }
}
