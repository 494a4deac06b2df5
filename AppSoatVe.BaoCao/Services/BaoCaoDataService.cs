/*
 * Keeps a most-recent-first list of SearchRecomment entries in a MonkeyCache barrel named after
 * the app, and holds a loading time in memory only. GetSearchRecomment must run before
 * SaveSearchRecomment, because saving works only on the list the last get loaded. InitCacheData
 * can empty the whole barrel, then starts a repeating 60-second timer that calls SaveCache only
 * when no earlier call is still running.
 */
using Infra.Common.Events;
using Infra.Common.Form.Models;
using Infra.Common.Helpers;
using MonkeyCache.FileStore;
using Prism.Events;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AppSoatVe.BaoCao.Services
{
    public interface IBaoCaoDataService
    {
        DateTime GetLoadingTime();
        void SetLoadingTime(DateTime _time);


        void InitCacheData(bool ClearCacheData);
        Task SaveCache();
        void ClearCache();
        void ClearData();

        void SaveSearchRecomment(SearchRecomment data);
        ObservableCollection<SearchRecomment> GetSearchRecomment();
    }



    public class BaoCaoDataService : IBaoCaoDataService
    {
        #region Bien luu trong cache

        /// <summary>
        /// Held in memory only. Nothing here writes it to the barrel, and each new instance starts
        /// at default(DateTime).
        /// </summary>
        private DateTime _loadingTime;

        #endregion


        /// <summary>
        /// Last task the timer started, kept so that SaveCache runs never overlap.
        /// </summary>
        private Task SaveCacheTask;
        /// <summary>
        /// Null until GetSearchRecomment runs, and it is the same instance that SaveSearchRecomment
        /// mutates and writes back.
        /// </summary>
        private ObservableCollection<SearchRecomment> _RecommentList;

        public BaoCaoDataService()
        {
            // Barrel.ApplicationId is static and names the cache storage, so it must be set before
            // Barrel.Current is used, and every instance sets the same value.
            Barrel.ApplicationId = Settings.Current.AppName + ".BaoCao";         
        }


        /// <summary>
        /// If the read throws, for example on stored data that no longer deserializes as T, it
        /// returns default(T) and tries to delete that key so later reads start clean.
        /// </summary>
        private T TryGetCache<T>(string name)
        {
            T result;
            try
            {
                result = Barrel.Current.Get<T>(key: name);
            }
            catch (Exception)
            {
                result = default;
                try
                {
                    Barrel.Current.Empty(key: name);
                }
                catch (Exception) { }
            }
            return result;
        }
        /// <summary>
        /// Any write failure is swallowed, so a failed save only means the value is not persisted.
        /// </summary>
        private void TrySetCache<T>(string key, T data, TimeSpan time)
        {
            try
            {
                Barrel.Current.Add<T>(key: key, data: data, expireIn: time);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Does nothing while UserProfile is null, so neither the clear nor the timer starts. Each
        /// call made with a profile starts one more timer.
        /// </summary>
        public void InitCacheData(bool ClearCacheData)
        {
            if (Settings.Current.UserProfile == null) return;

            if (ClearCacheData)//Xóa dữ liệu có liên quan đến user
                ClearCache();

            //Mỗi 1 phút gọi đồng bộ cache 1 lần.
            Device.StartTimer(TimeSpan.FromSeconds(60), () =>
            {
                // A new save starts only when none exists yet or the previous one has completed,
                // so a slow save is never run twice at once.
                if (SaveCacheTask == null)
                {
                    SaveCacheTask = SaveCache();
                }
                else if (SaveCacheTask.IsCompleted)
                {
                    SaveCacheTask = SaveCache();
                }
                // Returning true keeps Device.StartTimer firing every 60 seconds, and it never
                // stops.
                return true;
            });

        }


        /// <summary>
        /// Runs on the thread pool and hands back the task so the timer can poll IsCompleted.
        /// </summary>
        public Task SaveCache()
        {
            return Task.Run(() =>
            {
                var _cfg = Settings.Current.UserProfile;
            });
        }


        public void SetLoadingTime(DateTime _time)
        {
            _loadingTime = _time;
        }

        public DateTime GetLoadingTime()
        {
            return _loadingTime;
        }



        /// <summary>
        /// Empties every key in this app's barrel, the stored search list included. The in-memory
        /// _RecommentList is left as it is, so the next SaveSearchRecomment writes its entries
        /// back.
        /// </summary>
        public void ClearCache()
        {
            Barrel.Current.EmptyAll();
        }



        public void ClearData()
        {
        }




        /// <summary>
        /// Reloads from the cache on every call and replaces _RecommentList, so a collection
        /// returned earlier is no longer the one that gets updated. A failed or missing read gives
        /// an empty list.
        /// </summary>
        public ObservableCollection<SearchRecomment> GetSearchRecomment()
        {
            _RecommentList = TryGetCache<ObservableCollection<SearchRecomment>>("search_recomment");
            if(_RecommentList == null)
            {
                _RecommentList = new ObservableCollection<SearchRecomment>();
            }
            return _RecommentList;
        }

        /// <summary>
        /// Ignored until GetSearchRecomment has run. It drops an entry with the same SearchText,
        /// puts the new one at index 0, then rewrites the whole list with a 360-hour (15-day)
        /// expiry. For example, [b, a] plus a gives [a, b].
        /// </summary>
        public void SaveSearchRecomment(SearchRecomment data)
        {
            if(_RecommentList != null)
            {
                //Nếu có trùng ký tự tìm kiếm, remove
                foreach(var txt in _RecommentList)
                {
                    if(txt.SearchText == data.SearchText)
                    {
                        _RecommentList.Remove(txt);
                        // Leaving the loop right after Remove avoids the exception thrown when a
                        // collection changes during foreach, and only the first match is removed.
                        break;
                    }
                }
                _RecommentList.Insert(0, data);
                TrySetCache<ObservableCollection<SearchRecomment>>("search_recomment", _RecommentList, new TimeSpan(hours: 360, minutes: 0, seconds: 0));
            }
            
        }
    }
}
