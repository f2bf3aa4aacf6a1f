/*
 * A plain record that pairs an id and a device id with a DateTime. Each field has a read-write
 * property.
 */
using System;

namespace VelveNix.BusinessLogic.Concepts
{
    public class AutoTest
    {
        private int id;
        private int deviceID;
        private DateTime autotesttime;

        public int Id { get => id; set => id = value; }
        public int DeviceID { get => deviceID; set => deviceID = value; }
        public DateTime Autotesttime { get => autotesttime; set => autotesttime = value; }
    }
}
