using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LordeRix;

public class Spookygram
{
    public struct PostData
    {
        public class Comparer : IComparer<long>
        {
            public int Compare(long a, long b)
            {
                return b.CompareTo(a);
            }
        }

        public bool isUserGenerated;
        public long timestamp;
        public string imagePath;
        public string videoPath;
        public Characters character;
    }

    public class Post
    {
        private Texture m_image;

        public Post(int in_number, PostData in_data)
        {
            Number = in_number;
            Data = in_data;

            IsVideo = !String.IsNullOrEmpty(Data.videoPath);
            Timestamp = DateTime.FromBinary(Data.timestamp).ToLocalTime();
        }

        public int Number
        {
            get; private set;
        }
        public PostData Data
        {
            get; private set;
        }
        public bool IsVideo
        {
            get; private set;
        }
        public DateTime Timestamp
        {
            get; private set;
        }

        public int GetLikes()
        {
            return (int)DateTime.Now.Subtract(Timestamp).TotalMinutes + 3;
        }

        public Texture GetImage()
        {
            if (m_image != null)
            {
                return m_image;
            }

            if (Data.isUserGenerated)
            {
                if (RuntimeFileUtils.DoesFileExist(Data.imagePath, RuntimeFileUtils.Location.ABSOLUTE))
                {
                    byte[] imageData = RuntimeFileUtils.ReadFromBinaryFile(Data.imagePath, RuntimeFileUtils.Location.ABSOLUTE);

                    Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false, false);
                    tex.LoadImage(imageData, true);

                    m_image = tex;
                }
                else
                {
#if UNITY_EDITOR
                    Debug.Log("Image file not found: " + Data.imagePath);
#endif
                }
            }
            else
            {
                m_image = Resources.Load<Texture>(Data.imagePath);
            }

            return m_image;
        }

        public void Unload()
        {
            if (m_image != null && Data.isUserGenerated)
            {
                GameObject.Destroy(m_image);
            }
        }
    }

    private const long k_postOffsetAttempts = 5L;
    private const string k_initialFilePath = "Metadata/Spookygram";
    private const string k_persistentFilePath = "Spookygram";

    private static Spookygram s_instance;

    private SortedList<long, PostData> m_posts = new SortedList<long, PostData>(new PostData.Comparer());

    public static Spookygram GetInstance()
    {
        if (s_instance == null)
        {
            s_instance = new Spookygram();

            bool hasLoadedPersistentData = s_instance.LoadPersistentData();
            s_instance.LoadInitialData();

            if (!hasLoadedPersistentData)
            {
                s_instance.SavePersistentData();
            }
        }

        return s_instance;
    }

    public bool LoadInitialData()
    {
        PostData[] tempPosts = JsonUtils.ParseJsonFileFromAsset<PostData[]>(k_initialFilePath);
        for (int postIt = 0; postIt < tempPosts.Length; ++postIt)
        {
            long currentTimestamp = tempPosts[postIt].timestamp;
            if (m_posts.ContainsKey(currentTimestamp))
            {
                if (m_posts[currentTimestamp].isUserGenerated)
                {
                    long newTimeStamp = 1L;
                    for (; newTimeStamp < k_postOffsetAttempts; ++newTimeStamp)
                    {
                        if (!m_posts.ContainsKey(currentTimestamp + newTimeStamp))
                        {
                            break;
                        }
                    }

                    if (newTimeStamp < k_postOffsetAttempts)
                    {
                        m_posts[currentTimestamp + newTimeStamp] = m_posts[currentTimestamp];
                    }
                    else
                    {
#if UNITY_EDITOR
                        Debug.LogError("Couldn't find suitable timestamp for user-specific account");
#endif
                    }
                }

                m_posts.Remove(currentTimestamp);
            }

            m_posts[tempPosts[postIt].timestamp] = tempPosts[postIt];
        }

#if UNITY_EDITOR
        Debug.Log("Loaded " + tempPosts.Length + " pre-set Spookygram posts");
#endif

        return true;
    }

    public bool LoadPersistentData()
    {
        if (!RuntimeFileUtils.DoesFileExist(k_persistentFilePath + ".json", RuntimeFileUtils.Location.PERSISTENT))
        {
#if UNITY_EDITOR
            Debug.Log("Spookygram file doesn\'t exist in persistent location. Expected file location: " +
                LordeRix.Application.persistentDataPath + "/" + k_persistentFilePath);
#endif
            return false;
        }

        PostData[] tempPosts = JsonUtils.ParseJsonFileFromLocation<PostData[]>(k_persistentFilePath, RuntimeFileUtils.Location.PERSISTENT);
        for (int postIt = 0; postIt < tempPosts.Length; ++postIt)
        {
            if (!String.IsNullOrEmpty(tempPosts[postIt].imagePath))
            {
                tempPosts[postIt].imagePath = LordeRix.Application.persistentDataPath + "/Spookygram" + tempPosts[postIt].imagePath;
            }

            if (!String.IsNullOrEmpty(tempPosts[postIt].videoPath))
            {
                tempPosts[postIt].videoPath = LordeRix.Application.persistentDataPath + "/Spookygram" + tempPosts[postIt].videoPath;
            }

            m_posts[tempPosts[postIt].timestamp] = tempPosts[postIt];
        }

#if UNITY_EDITOR
        Debug.Log("Loaded " + tempPosts.Length + " Spookygram posts");
#endif

        return true;
    }

    public bool SavePersistentData()
    {
        PostData[] posts = new PostData[m_posts.Count];
        m_posts.Values.CopyTo(posts, 0);

        string persistentDataPath = LordeRix.Application.persistentDataPath + "/Spookygram";

        for (int postIt = 0; postIt < posts.Length; ++postIt)
        {
            if (!String.IsNullOrEmpty(posts[postIt].imagePath))
            {
                posts[postIt].imagePath = posts[postIt].imagePath.Replace(persistentDataPath, string.Empty);
            }

            if (!String.IsNullOrEmpty(posts[postIt].videoPath))
            {
                posts[postIt].videoPath = posts[postIt].videoPath.Replace(persistentDataPath, string.Empty);
            }
        }

        RuntimeFileUtils.SaveDataToJsonFile(
            k_persistentFilePath,
            RuntimeFileUtils.Location.PERSISTENT,
            posts);

#if UNITY_EDITOR
        if (posts.Length > 0)
        {
            Debug.Log("Saved " + posts.Length + " Spookygram posts");
        }
        else
        {
            Debug.Log("Spookygram file cleared");
        }
#endif

        return true;
    }

    public Post[] GetPosts()
    {
        Post[] posts = new Post[m_posts.Count];

        IList<PostData> postData = m_posts.Values;

        for (int postIt = 0; postIt < posts.Length; ++postIt)
        {
            posts[postIt] = new Post(posts.Length - postIt, postData[postIt]);
        }

        return posts;
    }

    public PostData CreatePost(Characters in_character, string in_imagePath, string in_videoPath = null)
    {
        if (String.IsNullOrEmpty(in_imagePath))
        {
            return new PostData();
        }

        PostData data = new PostData();
        data.isUserGenerated = true;
        data.timestamp = DateTime.UtcNow.ToBinary();
        data.imagePath = in_imagePath;
        data.videoPath = in_videoPath;
        data.character = in_character;

        if (m_posts.ContainsKey(data.timestamp))
        {
            long newTimeStamp = 1L;
            for (; newTimeStamp < k_postOffsetAttempts; ++newTimeStamp)
            {
                if (!m_posts.ContainsKey(data.timestamp + newTimeStamp))
                {
                    break;
                }
            }

            if (newTimeStamp < k_postOffsetAttempts)
            {
                data.timestamp += newTimeStamp;
            }
            else
            {
#if UNITY_EDITOR
                string dateString = "";
                DateTime timeStamp = DateTime.FromBinary(data.timestamp).ToLocalTime();

                foreach (KeyValuePair<long, PostData> post in m_posts)
                {
                    DateTime posttimeStamp = DateTime.FromBinary(post.Key).ToLocalTime();
                    dateString += "\t" + post.Value.character + "\t" + post.Key + "(" + posttimeStamp.ToString() + ")\n";
                }

                dateString += "\nTrying to add: " + data.timestamp + "(" + timeStamp.ToString() + ")";

                Debug.LogError("Couldn't find suitable timestamp for user-specific account\n" + dateString);
#endif

                return data;
            }
        }

        m_posts[data.timestamp] = data;

        SavePersistentData();

        return data;
    }

    public bool DeletePost(long in_timestamp)
    {
        int postIndex = m_posts.IndexOfKey(in_timestamp);
        if (postIndex >= 0)
        {
            PostData data = m_posts.Values[postIndex];

            if (data.isUserGenerated)
            {
                RuntimeFileUtils.DeleteFile(data.imagePath);
                RuntimeFileUtils.DeleteFile(data.videoPath);

                m_posts.RemoveAt(postIndex);

                return SavePersistentData();
            }
        }

        return false;
    }

    public static string GenerateFilePath(string in_extension)
    {
        const long k_fileIndexAttempts = 5L;

        string basePath = LordeRix.Application.persistentDataPath + "/Spookygram";
        if (!Directory.Exists(basePath))
        {
            Directory.CreateDirectory(basePath);
        }

        long fileTime = DateTime.UtcNow.ToFileTimeUtc();

        long timeOffset = 0L;
        string filePath;

        do
        {
            filePath = String.Format("{0}/{1}{2}", basePath, (fileTime + timeOffset), in_extension);
            if (!RuntimeFileUtils.DoesFileExist(filePath, RuntimeFileUtils.Location.ABSOLUTE))
            {
                break;
            }

            ++timeOffset;
        }
        while (timeOffset < k_fileIndexAttempts);

        return (timeOffset < k_fileIndexAttempts) ? filePath : null;
    }
}
