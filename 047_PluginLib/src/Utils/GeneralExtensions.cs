/*
 * Provides general-purpose extension methods for the plugin library. They cover piping values and
 * CSharpFunctionalExtensions results through functions, splitting and deduplicating lists, popping
 * and removing elements in place, grouping items into dictionaries by key or by a custom key
 * comparison, and parsing a feet string into a double. The methods share no state. Several of them
 * call one another: _Sort uses CastToList, CastToArray wraps CastToList, and the comparator
 * overload of DeleteContains uses _ToDictionaryD. The methods that mutate a list work on the IList
 * passed in. The rest build and return new collections.
 */
using CSharpFunctionalExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace PluginLib.Utils
{
    /// <summary>
    /// Holds stateless static helpers, so every extension method can be called from any thread
    /// without setup, as long as the collection passed in is not shared.
    /// </summary>
    public static class GeneralExtensions
    {
        public static T2 Pipe<T, T2>(this T f1, Func<T, T2> f2)
        {          
            var result = f2(f1);
            return result;
        }

        public static Result<T2> Pipe<T, T2>(this Result<T> f1, Func<T, T2> f2)
        {
            
            // A failed input skips f2 and carries its error into a Result of the new type. A
            // successful input passes its Value to f2 and wraps the output with ToResult.
            return f1.IsSuccess ? f2(f1.Value).ToResult() : Result.Failure<T2>(f1.Error);
        }
        public static Result<T2> PipeTry<T, T2>(this Result<T> f1, Func<T, T2> f2)
        {
            try
            {
               // Does the same as Pipe, but inside a try block so that an exception from f2 or
               // ToResult is turned into a failure.
               return f1.IsSuccess ? f2(f1.Value).ToResult() : Result.Failure<T2>(f1.Error);
            }
            catch(Exception ex)
            {
                // The error text is the whole exception string, including its type and stack
                // trace, not only its message.
                return Result.Failure<T2>($"{ex}");
            }

        }
        /// <summary>
        /// Partitions the inner lists in one pass. Lists that satisfy func are kept as they are.
        /// Every other list is converted by func1, so the two outputs can hold different element
        /// types.
        /// </summary>
        public static (List<List<T>>, List<T1>) ExtractByEq<T, T1>(this List<List<T>> enums, Func<List<T>, bool> func, Func<List<T>, T1> func1)
        {
            List<List<T>> passed = new List<List<T>>();
            List<T1> noPassed = new List<T1>();
            foreach (var _ in enums)
            { if (func(_)) passed.Add(_); else noPassed.Add(func1(_)); }
            return new(passed, noPassed);
        }
        public static void _Sort(this IList list, Func<object, string> sort)
        {
            // Copies the items into a separate list first, because the original is cleared before
            // being refilled in sorted order.
            var enumList = list.CastToList<object>();
            // Sorts by the string key that sort returns. OrderBy is stable, so items with equal
            // keys keep their relative order.
            enumList = enumList.OrderBy(sort).ToList();
            list.Clear();
            foreach (var item in enumList)
                list.Add(item);
        }

        public static object FirstOrNull(this IList l)
        {
            
            // Returns the first element as object, or null for an empty list, instead of throwing.
            return l.Count > 0 ? l[0] : null;
        }
        public static Dictionary<T, T1> RevDict<T, T1>(this Dictionary<T1, T> dict)
        {
            Dictionary<T, T1> revDict = new();
            // Swaps keys and values. If two keys share a value, the key enumerated later
            // overwrites the earlier one, so the result can hold fewer entries than the input.
            foreach (var it in dict) revDict[it.Value] = it.Key;
            return revDict;
        }
        public static (List<T>, List<T>) ExtractByEq<T>(this List<T> enums, Func<T, bool> func)
        {
            // result1 collects the items that satisfy func and result2 collects the rest, both in
            // their original order.
            List<T> result1 = new List<T>();
            List<T> result2 = new List<T>();
            foreach (var _ in enums)
            { if (func(_)) result1.Add(_); else result2.Add(_); }
            return (result1, result2);
        }

        public static List<T> CopyToList<T>(this List<T> origin)
        {
            // Produces a new list holding the same element references. Changes to the elements are
            // seen through both lists.
            var array = new T[origin.Count];
            origin.CopyTo(array);
            return array.ToList();
        }

        public static bool AddNew<T>(this IList<T> list, Func<T, string> fn, T forAdd)
        {
            // Compares items only by the string key from fn, scanning the whole list, so the cost
            // is linear in the list size.
            var listNameSheets = list.Select(fn);
            if (!listNameSheets.Contains(fn(forAdd)))
            {
                list.Add(forAdd);
                return true;
            }
            return false;
        }
        public static void AddRangeNew<T>(this IList<T> list, IEnumerable<T> forAdd)
        {

            foreach (var it in forAdd)
            {
                // Each item that is added becomes part of the list, so duplicates inside forAdd
                // are also added only once.
                bool has = list.Contains(it);
                if (!has) list.Add(it);
            }
        }
        public static void AddRangeNew<T>(this IList<T> list, IEnumerable<T> forAdd, Func<T, string> equationFunc)
        {
            // ToDictionary throws ArgumentException if the existing list already holds two items
            // with the same key, so the list must be unique by equationFunc beforehand.
            var dictExisted = list.ToDictionary(equationFunc); ;
          foreach(var it in forAdd)
            {
                var key = equationFunc(it);
                if(!dictExisted.ContainsKey(key))
                {
                    // Registers the new key so that a later item in forAdd with the same key is
                    // rejected too.
                    dictExisted[key] = it;
                    list.Add(it);
                }
            }
        }
        public static void _AddRangeNew2<T>(this IList<T> list, IEnumerable<T> forAdd)
        {

            foreach (var it in forAdd)
            {
                // Treats two items as equal when their hash codes match, so distinct objects that
                // happen to share a hash code are seen as duplicates.
                bool has = list.Any(a => a.GetHashCode().Equals(it.GetHashCode()));
                if (!has) list.Add(it);
            }
        }
        public static Dictionary<T1, T3> ConvertValues<T1, T2, T3>(this Dictionary<T1, T2> dict, Func<T2, T3> func)
        {
            // Keeps every key and maps only the values through func.
            Dictionary<T1, T3> resultDict= new ();
            foreach (var key in dict.Keys)
                resultDict[key] = func(dict[key]);
            return resultDict;
        }
        public static void AddUnic<T>(this IList<T> col, T newElem)
        {
            if (col.Contains(newElem))
                return;
            else
                col.Add(newElem);
        }
        public static List<T> AddWithExceptions<T>(this IEnumerable<T> ar, params T[] exp)
        {
            List<T> result = new List<T>();
            foreach (var name in ar)
                if (!exp.Contains(name)) result.Add(name);
            return result;

        }

        public static List<T> CastToList<T>(this object car)
        {
            List<T> list = new List<T>();
            // A non-enumerable argument yields an empty list. Elements that are not of type T are
            // skipped silently. A string counts as an enumerable of chars.
            if (car is IEnumerable en)
            {
                foreach (var e in en)
                    if (e is T o) list.Add(o);
            }
            return list;
        }

        public static string CombinePath(this string path, string addedPath)
        {
            var result = Path.Combine(path, addedPath);
            return result;
        }
        public static void ForEach<T>(this IEnumerable<T> enu, Action<T> act)
        {
            foreach (var o in enu)
                act(o);
        }
        public static List<T> DeepCopy<T>(this IList<T> list)
        {
            // Throws on an empty list. Otherwise it copies the element references, not the
            // elements, into a new list.
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            List<T> result = list.Select(a => a).ToList();
            return result;
        }
        public static T PopAt<T>(this IList<T> list, Func<T, bool> conver)
        {
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");

            foreach (var item in list)
                if (conver(item))
                {
                    // Returns right after RemoveAt, so the foreach never moves on over the
                    // modified list and so never hits the collection-changed exception.
                    var ind = list.IndexOf(item);
                    var value = list[ind];
                    list.RemoveAt(ind);
                    return value;
                }
            // Reached when no element satisfies conver. An empty list throws earlier with its own
            // message.
            throw new InvalidOperationException("В списке нет такого значения");
        }
        public static T PopAt<T>(this IList<T> list, int index)
        {
            T result;
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            // An index outside the list throws from the indexer before anything is removed.
            result = list[index];
            list.RemoveAt(index);
            return result;
        }
        public static T[] CastToArray<T>(this object car)
        {
            var list = car.CastToList<T>();
            var array = list.ToArray();
            return array;
        }
        public static List<T> DeleteContains<T>(this IList<T> en, IEnumerable<T> exc)
        {
            foreach (var el in exc)
            {
                var ind = en.IndexOf(el);
                // Removes only the first occurrence of each element of exc, mutating en in place.
                // Listing a value twice in exc removes two occurrences.
                if (ind >= 0) en._PopAt(ind);
            }
            // Returns a copy, but en itself has already been changed.
            return en.ToList();
        }
        public static List<T> DeleteContains<T>(this IList<T> en, Func<T, string> comparator, IEnumerable<T> exc)
        {
            // _ToDictionaryD keeps the first item for each key, so duplicates in en by key are
            // collapsed in the result as well as filtered.
            var dictExists = en._ToDictionaryD(comparator);
            var dictToDek = exc._ToDictionaryD(comparator);
            var result = new List<T>();
            foreach (var it in dictExists)
            {
                var has = !dictToDek.ContainsKey(it.Key);
                if (has)
                    result.Add(it.Value);
            }
            // Leaves en untouched and returns the items whose key does not appear among the keys
            // of exc.
            return result;
        }


        public static bool Contains<T>(this IEnumerable<T> els, T checkElement, Func<T, T, bool> funk)
        {
            foreach (var el in els)
                if (funk(el, checkElement)) return true;
            return false;
        }
        public static bool ContainsElement<T>(this IEnumerable<T> elList, T chek, Func<T, T, bool> funk)
        {
            foreach (var _ in elList)
                if (!funk(_, chek)) return false;
            return true;
        }

        public static List<T> TeDistinctT<T>(this IEnumerable<T> en, Func<T, int> fn)
        {
            var dict = new Dictionary<int, T>();
            foreach (var item in en)
                dict[fn(item)] = item;
            var result = dict.Select(a => a.Value).ToList();
            return result;
        }
        public static List<T> OtherTypes<T>(this IEnumerable<T> en, Type type)
        {
            List<T> result = new List<T>();
            foreach (var item in en)
                if (item.GetType() != type) result.Add(item);
            return result;
        }
        public static List<T> DistinctT<T>(this IEnumerable<T> en, Func<T, string> fn)
        {
            var dict = new Dictionary<string, T>();
            foreach (var item in en)
                dict[fn(item)] = item;
            var result = dict.Select(a => a.Value).ToList();

            return result;
        }
        public static List<T> DistinctT<T>(this IEnumerable<T> en, Func<T, int> fn)
        {
            var dict = new Dictionary<int, T>();
            foreach (var item in en)
                dict[fn(item)] = item;
            var result = dict.Select(a => a.Value).ToList();
            return result;
        }
        public static List<T> FlatenList<T>(this IList<IList<T>> list)
        {
            List<T> result = new List<T>();
            // Flattens one level in order: [[a],[b,c]] becomes [a,b,c].
            foreach (var l in list)
                result.AddRange(l);
            return result;
        }
         
        public static void GetExtremeElems<T>(this IEnumerable<T> enu, Func<T, double> func, ref T min, ref T max)
        {
            var orderedList = enu.OrderBy(a => func(a)).ToList();
            // An empty sequence leaves min and max as the caller passed them in.
            if (orderedList.Count > 0)
            {
                    // Because OrderBy is stable, min is the first of the equally lowest items and
                    // max is the last of the equally highest.
                    min = orderedList[0];
                    max = orderedList.Last();
                
            }

        }
        public static List<T> GetExtremeElems<T>(this IEnumerable<T> enu, Func<T, double> func)
        {
            var orderedList = enu.OrderBy(a => func(a)).ToList();
            // First() throws on an empty sequence. A single element appears twice, as both minimum
            // and maximum.
            List<T> list = new List<T>() { orderedList.First(), orderedList.Last() };
             
                return list; 
            

        }
        public static double GetMaxDiffs(this IEnumerable<double> ens, Func<double, double, double> func)
        {
            // Enumerates ens twice. Max throws InvalidOperationException on an empty sequence.
            var max = ens.Max(); 
            var min = ens.Min();
            // func receives the maximum first, then the minimum. Passing subtraction on [2,7,4]
            // gives 7-2=5.
            var result = func(max, min);
            return result;
            
        }

        public static List<List<T>> GetOrderedValues<T>(this IEnumerable<T> enu, Func<T, string> func)
        {
            var orderedList = enu.OrderBy(func).ToList();
            // Starts with one empty group, so an empty input returns a list that holds one empty
            // list.
            var retList = new List<List<T>>() { new List<T>() };
            foreach (var item in orderedList)
            {
                // After sorting, equal keys are adjacent, so each new key opens a new group. Keys
                // b,a,b give [[a],[b,b]].
                if (retList.Last().Count == 0) retList.Last().Add(item);
                else if (func(retList.Last().Last()).Equals(func(item)))
                    retList.Last().Add(item);
                else
                    retList.Add(new List<T>() { item });
            }
            return retList;
        }




        public static bool HaveThis<T>(this IEnumerable<T> enu, Func<T, bool> fun)
        {
            foreach (var _ in enu)
                if (fun(_)) return true;
            // Returns true on the first item that satisfies fun, and false for an empty sequence.
            return false;
        }
        public static object IndexOfElem<T, T1>(this IList<T> list, Func<T, T1> precate, Func<T1, string> compareFunc, T1 el)
        {
            foreach (var item in list)
            {
                precate(item);
                // Compares the string form of each item's projection with that of el. On a match
                // it returns the matching item itself as object, not its position.
                var eq = compareFunc(precate(item)).Equals(compareFunc(el));
                if (eq)
                    return item;
            }
            // Null means no item's projected key matched.
            return null;
        }
        public static int _IndexOff<T>(this List<T> ar, T exp)
        {
            for (int i = 0; i < ar.Count; i++)
                if (exp.ToString().Equals(ar[i].ToString())) return i;
            return -1;
        }


        public static T PopLast<T>(this IList<T> list)
        {
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            // Reads the element before removing it, so the removed element is the one returned.
            var result = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return result;
        }

        public static T _PopAt<T>(this IList<T> list, int index)
        {
            T result;
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            // Behaves the same as PopAt with an index. It throws on an empty list and for an
            // out-of-range index.
            result = list[index];
            list.RemoveAt(index);
            return result;
        }
        public static T _PopAt<T>(this IList<T> list, Func<T, bool> conver)
        {
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");

            foreach (var item in list)
                if (conver(item))
                {
                    // Returns immediately after removal, which keeps the foreach from continuing
                    // over the changed list.
                    var ind = list.IndexOf(item);
                    var value = list[ind];
                    list.RemoveAt(ind);
                    return value;
                }
            throw new InvalidOperationException("В списке нет такого значения");
        }
        public static T PopAtStart<T>(this IList<T> list)
        {
            T result;
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            // Removes from the front, which shifts every remaining element down by one.
            result = list[0];
            list.RemoveAt(0);
            return result;
        }
        public static T _PopIf<T>(this List<T> collect, Func<T, bool> conditoin)
        {
            T conditionEl = default(T);
            // Scans from the end, so the last matching element is the one removed.
            for (int i = collect.Count; i > 0; i--)
                if (conditoin(collect[i - 1]))
                {
                    conditionEl = collect[i - 1];
                    collect._PopAt(i - 1);
                    return conditionEl;
                }

            // Returns default(T) without throwing when nothing matches, unlike PopAt.
            return conditionEl;
        }
        public static List<T> _PopSetIf<T>(this List<T> collect, Func<T, bool> conditoin)
        {
            List<T> conditionEls = new List<T>();
            List<int> ids = new List<int>();
            // Collects the indices in descending order, so removing them in that order never
            // shifts an index that is still pending.
            for (int i = collect.Count; i > 0; i--)
                if (conditoin(collect[i - 1]))
                {
                    ids.Add(i - 1);
                    conditionEls.Add(collect[i - 1]);

                }
            foreach (var id in ids)
                collect._PopAt(id);
            // The returned elements are in reverse of their original order. For [a,b,c] with a and
            // c matching, the result is [c,a] and the list becomes [b].
            return conditionEls;
        }



        public static void _RemoveByIndexs<T>(this IList<T> list, List<int> dekInd)
        {
            if (list.Count == 0)
                throw new InvalidOperationException("Список пуст");
            // Removes the highest index first so that earlier removals do not shift later
            // positions. Indices [1,3] on [a,b,c,d] leave [a,c].
            foreach (var _ in dekInd.OrderByDescending(a => a))
                list.RemoveAt(_);

        }
        public static void _SetByQuation<T1>(this IEnumerable<T1> array, Func<T1, bool> func, List<T1> passed, List<T1> noPassed)
        {

            // Appends to the caller's lists without clearing them, so repeated calls add to what
            // is already there.
            foreach (var el in array)
                if (func(el)) passed.Add(el);
                else noPassed.Add(el);


        }
        public static void _Swap<T>(this List<T> numb, int n1, int n2)
        {
            // Both indices must be valid for the list. Passing the same index twice leaves the
            // list unchanged.
            var _ = numb[n1];
            numb[n1] = numb[n2];
            numb[n2] = _;
        }
        public static Dictionary<T1,List<T2>> _ToConditionalDictionary<T1,T2>(this IEnumerable<T2> elements, Func<T2, T1> keyExtractor, Func<T1, T1, bool> keyComparator)
        {
            var finalDict = new Dictionary<T1, List<T2>>();
            foreach(var el in elements)
            {
                var key = keyExtractor(el);
                // Looks for an existing key that keyComparator considers equal, which scans all
                // keys for each element.
                var finalKey = finalDict.Keys.FirstOrDefault(a => keyComparator(a, key));
                // On a match, the element joins the group of the first key stored for it.
                // Otherwise its own key starts a new group, so each stored key is the first key
                // seen in its group.
                if (finalDict.Keys.Any(a => keyComparator(a, key))) finalDict[finalKey].Add(el);
                else finalDict[key] = new List<T2> { el };
            }
            return finalDict;
        }
        public static double _ToDecimalFeet(this string str)
        {
            try
            {
                // Strips everything except digits, spaces, dots, slashes and the pipe character
                // that the class lists, so unit markers attached to numbers are dropped.
                Regex regex = new Regex(@"[^0-9| |/|.]+", RegexOptions.IgnoreCase);
                // Splits on single spaces and cleans each token on its own. Every token is then
                // summed as a number or as a fraction.
                var strs = str.Split(' ').Select(a => regex.Replace(a, string.Empty)).ToList();
                
                double dblResult = 0;
                foreach (var s in strs)
                {
                    if (s.Contains("/"))
                    {
                        var ss = s.Split('/');
                        var first = Convert.ToDouble(ss[0], CultureInfo.InvariantCulture);
                        var second = Convert.ToDouble(ss[1], CultureInfo.InvariantCulture);
                        // A fraction token adds numerator over denominator, so "5 1/2" gives 5 +
                        // 0.5 = 5.5.
                        dblResult += first / second;
                    }
                    else
                        dblResult += Convert.ToDouble(s, CultureInfo.InvariantCulture);
                }
                return dblResult;
            }
            catch
            {
                // Any token that is empty after cleaning, or that fails to convert, makes the
                // whole call return 0 instead of a partial sum.
                return 0;
            }
        }
        public static Dictionary<T1, T> _ToDictionaryD<T, T1>(this IEnumerable<T> en, Func<T, T1> comparator)
        {
            Dictionary<T1, T> dic= new Dictionary<T1, T>();
            foreach(var el  in en)
            {
                var key = comparator(el);
                // Keeps the first element for each key, unlike DistinctT, which keeps the last.
                if (!dic.ContainsKey(key))
                    dic[key] = el;    
            }
            return dic;
        }


        public static Dictionary<T, List<T1>> _ToDictList<T, T1>(this IEnumerable<T1> enu, Func<T1, T> selector)
        {
            Dictionary<T, List<T1>> dict = new Dictionary<T, List<T1>>();
            foreach (var _ in enu)
            {
                var keyDict = selector(_);
                // Groups elements under their selector key, keeping the input order within each
                // group.
                if (dict.ContainsKey(keyDict))
                    dict[keyDict].Add(_);
                else
                    dict[keyDict] = new List<T1>() { _ };
            }
            return dict;
        }
        /// <summary>
        /// Copies the sequence into a new ObservableCollection, so later changes to the source are
        /// not reflected.
        /// </summary>
        public static ObservableCollection<T> ToObservCollection<T>(this IEnumerable<T> en) => new ObservableCollection<T>(en);
        /// <summary>
        /// Falls back to a direct cast when the type test fails. That cast throws
        /// InvalidCastException for a value of another type.
        /// </summary>
        public static T _Cast<T>(this object e) => e is T result ? result : (T)e;
        public static Dictionary<T, List<T1>> ToOrderDict<T, T1>(this IEnumerable<T1> list, Func<T1, T> funk)
        {
            Dictionary<T, List<T1>> dict = new();
            foreach (var item in list)
            {
                var key = funk(item);
                // Groups by key with Add. This matches _ToDictList, and the ContainsKey check
                // prevents the duplicate-key exception.
                if (dict.ContainsKey(key))
                    dict[key].Add(item);
                else
                    dict.Add(key, new List<T1>() { item });
            }
            return dict;
        }
        public static Dictionary<T2, List<T1>> ToOrderDict<T1, T2>(this IEnumerable<T1> list, Func<T1, T2> getKeyFunc, Func<T2, T2, bool> funk)
        {
            Dictionary<T2, List<T1>> dict = new();
            foreach (var item in list)
            {
                var key = getKeyFunc(item);
                // With no keys yet, the first item always starts a group, and the comparator is
                // not called.
                if (dict.Keys.Count==0)
                    dict[key] = new List<T1> { item };
                else
                {
                    var sameKey = dict.Keys.FirstOrDefault(keyDict => funk(keyDict, key));
                    // Gives the same grouping as _ToConditionalDictionary. An item joins the first
                    // stored key that funk matches, or starts its own group otherwise.
                    if (dict.Keys.Any(keyDict => funk(keyDict, key)))
                        dict[sameKey].Add(item);
                    else
                        dict[key] = new List<T1> { item };
                }
            }
            return dict;
        }
        public static Dictionary<T1, T2> ToUnicDict<T1, T2>(this IEnumerable<T2> elems, Func<T2, T1> keyFunk)
        {
            Dictionary<T1, T2> dict = new();
            foreach(var item in elems)
            {
                var key = keyFunk(item);
                // Keeps the first item for each key and ignores later ones, without throwing on
                // duplicates.
                if (!dict.ContainsKey(key))
                    dict[key] = item;
            }
            return dict;
        }
    }

}
