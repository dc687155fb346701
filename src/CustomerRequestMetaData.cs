/*
 * Loads, once per process, a JSON asset listing which customer appears for each customer number
 * and which activities that customer requests, and maps any number past the end of either list
 * back into a repeating tail of that list. GetInstance builds the single instance and runs Load
 * before returning it. Load turns every name into a Characters or Game.ActivityType value with
 * Enum.Parse. GetCustomer and GetRequestInfo then index their two arrays independently, each with
 * its own loop start.
 */
using System;
using UnityEngine;
using LordeRix;

public class CustomerRequestMetaData
{
    #region Enumerations *************************************************

    public class Data
    {
        public string[] Customers;
        public int CustomerLoopStart;
        public RequestData[] Requests;
        public int RequestLoopStart;

        public class RequestData
        {
            public string[] Activities;
        }
    }
    #endregion
    #region Class Definition ********************************************
    public CustomerRequestMetaData()
    {
    }
    #endregion
    #region Static Data and Functions ************************************
    private const string k_customerRequestFilePath = "Metadata/Customers";

    private static CustomerRequestMetaData s_instance;

    public static CustomerRequestMetaData GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new CustomerRequestMetaData();
            s_instance.Load();
        }
        return s_instance;
    }
    #endregion
    #region Members ******************************************************

    public class RequestInfo
    {
        public RequestInfo(Data.RequestData in_data)
        {
            Activities = new Game.ActivityType[in_data.Activities.Length];
            for (int i = 0; i < in_data.Activities.Length; ++i)
            {
                // Enum.Parse throws on a name that is not a Game.ActivityType value, so the
                // request list stops loading at the first unknown activity.
                Activities[i] = (Game.ActivityType)Enum.Parse(typeof(Game.ActivityType), in_data.Activities[i]);
            }
        }

        public Game.ActivityType[] Activities { get; private set; }

    }

    public bool Load()
    {
        Data rawData = JsonUtils.ParseJsonFileFromAsset<Data>(k_customerRequestFilePath);

        m_requests = new RequestInfo[rawData.Requests.Length];
        m_requestLoopStart = rawData.RequestLoopStart;
        for (int i = 0; i < rawData.Requests.Length; ++i)
        {
            m_requests[i] = new RequestInfo(rawData.Requests[i]);
        }

        m_customers = new Characters[rawData.Customers.Length];
        m_customerLoopStart = rawData.CustomerLoopStart;
        for (int i = 0; i < rawData.Customers.Length; ++i)
        {
            m_customers[i] = (Characters)Enum.Parse(typeof(Characters), rawData.Customers[i]);
        }
        return true;
    }

    public Characters GetCustomer(int in_number)
    {
        if (in_number >= m_customers.Length)
        {
            int numLoopedCustomers = m_customers.Length - m_customerLoopStart;
            // Wraps a number past the end into the repeating tail that runs from the loop start to
            // the last entry. Example: with 5 customers and loop start 2, number 7 gives 3 looped
            // entries and index 2 + (5 % 3) = 4; number 9 gives 2 + (7 % 3) = 3.
            in_number = m_customerLoopStart + ((in_number - m_customerLoopStart) % numLoopedCustomers);
        }
        return m_customers[in_number];
    }

    public RequestInfo GetRequestInfo(int in_number)
    {
        if (in_number >= m_requests.Length)
        {
            int numLoopedRequests = m_requests.Length - m_requestLoopStart;
            // Same wrapping as for customers, but with the request list's own length and loop
            // start, so customers and requests can repeat on different cycles.
            in_number = m_requestLoopStart + ((in_number - m_requestLoopStart) % numLoopedRequests);
        }
        return m_requests[in_number];
    }

    RequestInfo[] m_requests;
    int m_requestLoopStart;

    Characters[] m_customers;
    int m_customerLoopStart;

    #endregion
}
