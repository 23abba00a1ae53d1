/*
 * Loads behaviour trees from XML, builds BTNode trees from them and caches each tree by name. The
 * first build reads an interface table that maps script names to behavior ids and expected
 * parameter counts. Each node's compile_script is then parsed against that table into the node's
 * behavior id and its numeric and string parameters. Files come either from a directory path or
 * from Unity Resources, chosen by the constructor flag, and Resources lookups try a language
 * subfolder first. GetBT returns a cached tree or builds one, and FreeBT frees all trees and
 * forgets them.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;

namespace ComponentEngine
{
    public class BehaviorTreeManager
    {
        private Dictionary<string, BehaviorTree> allBehaviorTree;
        private Dictionary<string, int> interfaceTable;//行为扩展<name，id>
        private Dictionary<string, int> paramTable;//行为扩充参数定义<name,参数化数量>
        private bool isReadTable;//初始化接口表
        private bool isExternalRes;   //是不是外部资源

        public static float LIMIT_TIME = 0.1f;

        public BehaviorTreeManager(bool externalRes = true)
        {
            allBehaviorTree = new Dictionary<string, BehaviorTree>();
            interfaceTable = new Dictionary<string, int>();
            paramTable = new Dictionary<string, int>();
            isExternalRes = externalRes;
        }

		/// <summary>
		/// Each line has the form name|parameter count|behavior id. A repeated name keeps its first
		/// entry. A line that fails to split or parse is logged and skipped without stopping the
		/// read.
		/// </summary>
		public void ReadInterfaceTable()
		{
			StreamReader reader = null;
            if (isExternalRes)
            {
                string file = ComponentResource.AI_DIR + "bt_interface.ini";
                reader = new StreamReader(file); 
            }
			else
			{
                TextAsset obj = (TextAsset)Resources.Load(ComponentResource.AI_DIR + "bt_interface.ini", typeof(TextAsset));
                MemoryStream m = new MemoryStream(obj.bytes);
				reader= new StreamReader(m);
			}
		
            if (reader != null)
            {
				string input = null;
				while ((input = reader.ReadLine()) != null)
				{
					try
					{
						string[] fields = input.Split('|');
						if (interfaceTable.ContainsKey(fields[0]))
							continue;

						int iParamLen = int.Parse(fields[1]);
						interfaceTable.Add(fields[0], int.Parse(fields[2]));
						paramTable.Add(fields[0], iParamLen);
						fields = null;
					}
					catch (Exception e)
					{
						ComponentDebuger.Log(e.ToString());
					}
				}

                reader.Close();
                reader = null;
			}
            // Build calls this only until the flag is set, so the table is read once per manager.
            isReadTable = true;
        }

        private BehaviorTree Build(string name)
        {
            if (!isReadTable)
                ReadInterfaceTable();
            if (name == null || name == string.Empty)
                return null;

            BehaviorTree tree = new BehaviorTree();
            // Cooldown and counter nodes get ids counted up from here, so each one is distinct
            // within the tree.
            int temp_id = 100000;
            BTNode root = new BTNode();
            tree.SetRoot(root);

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources that the XML references, such as DTDs, are
                // not fetched.
                doc.XmlResolver = null;
                if (isExternalRes)//如果需要加载外部
                {
                    doc.Load(ComponentResource.AI_DIR + name);
                }
                else
                {
                    TextAsset obj = (TextAsset)Resources.Load(ComponentResource.AI_DIR + ComponentConfig.language + "/" + name, typeof(TextAsset));
                    if (null == obj)//如果了语言下找不到则找默认语言下的
                    {
                        obj = (TextAsset)Resources.Load(ComponentResource.AI_DIR + name, typeof(TextAsset));
                        if (null == obj)
                            return null;
                    }

                    MemoryStream m = new MemoryStream(obj.bytes);
                    doc.Load(m);
                }

                // The document element must be named Node, and its child elements become the
                // root's children. A missing Node element or any parse error is caught below and
                // logged, and the tree is then neither cached nor returned.
                XmlNodeList nodeList = (doc.SelectSingleNode("Node")).ChildNodes;
                ReadXmlNode(root, nodeList, ref temp_id);
                allBehaviorTree[name] = tree;
                doc = null;
            }
            catch (Exception e)
            { ComponentDebuger.LogWarning(e.ToString()); return null; }
            return tree;
        }

        /// <summary>
        /// Builds one BTNode per child element in document order, recursing into each, and returns
        /// the sum of their weight attributes. Text and comment nodes are skipped. A missing or
        /// non-numeric id, cd or count attribute makes the parse throw, which Build catches.
        /// </summary>
        private int ReadXmlNode(BTNode parent, XmlNodeList nodeList, ref int temp_id)
        {//temp_id 用来区分需要返回结果的节点
            int iTotalWeight = 0;
            if (nodeList == null)
                return iTotalWeight;

            parent.nodes = new List<BTNode>();
            foreach (XmlNode node in nodeList)
            {
                XmlElement element = node as XmlElement;
                if (element == null)
                    continue;
                int id = int.Parse(element.GetAttribute("id"));
                EBehaviorNodeType type = GetType(element.GetAttribute("type"));
                int weight = 0;
                string weightText = element.GetAttribute("weight");
                // GetAttribute gives an empty string for an absent attribute, so an unset weight
                // stays 0.
                if (weightText != null && weightText != string.Empty)
                    weight = int.Parse(weightText);

                BTNode child = new BTNode();
                child.id = id;
                child.type = type;
                child.weight = weight;
                child.parent = parent;
                child.behaviorName = element.GetAttribute("script");

                // The XML weight is added here, before a SelectWeight child's own weight is
                // replaced below.
                iTotalWeight += child.weight;

                // The generated id replaces the XML id, but ComputeParms runs after this, and for
                // a registered script it sets id again from the script's first argument.
                if (type == EBehaviorNodeType.Cooldown)
                {
                    child.id = temp_id;
                    child.cdTime = float.Parse(element.GetAttribute("cd"));
                    ++temp_id;
                }
                else if (type == EBehaviorNodeType.Decorate)
                {
                    child.id = temp_id;
                    child.iCounterTime = int.Parse(element.GetAttribute("count"));
                    ++temp_id;
                }

                ComputeParms(ref child, element.GetAttribute("compile_script"));
                parent.nodes.Add(child);

                // A SelectWeight node's weight becomes the sum of its children's weights, which
                // ProcessChild uses as the top of its random draw.
                if (child.type == EBehaviorNodeType.SelectWeight)
                    child.weight = ReadXmlNode(child, node.ChildNodes, ref temp_id);
                else
                    ReadXmlNode(child, node.ChildNodes, ref temp_id);

                weightText = null;
            }

            return iTotalWeight;
        }

        public BehaviorTree GetBT(string name)
        {
            if (name == null || name == string.Empty)
                return null;

            // A name is cached only after a successful build, so a failed build is attempted again
            // on each call.
            if (allBehaviorTree.ContainsKey(name))
                return allBehaviorTree[name];
            else
                return Build(name);
        }

        /// <summary>
        /// Each tree's nodes are freed before the cache is emptied, so trees handed out earlier
        /// lose their child lists too.
        /// </summary>
        public void FreeBT()
        {
            foreach (BehaviorTree tree in allBehaviorTree.Values)
            {
                tree.Free();
            }
            allBehaviorTree.Clear();
        }

        /// <summary>
        /// An unrecognised or missing type string maps to Root, which ProcessChild treats as
        /// passing through to the first child.
        /// </summary>
        private EBehaviorNodeType GetType(string s)
        {
            EBehaviorNodeType result = EBehaviorNodeType.Root;
            if (s == null)
                return result;

            if (s.Equals("selector"))
                result = EBehaviorNodeType.Select;
            else if (s.Equals("randomselector"))
                result = EBehaviorNodeType.SelectRandom;
            else if (s.Equals("probableselector"))
                result = EBehaviorNodeType.SelectWeight;
            else if (s.Equals("sequence"))
                result = EBehaviorNodeType.Sequence;
            else if (s.Equals("randomsequence"))
                result = EBehaviorNodeType.SequenceRandom;
            else if (s.Equals("parallel"))
                result = EBehaviorNodeType.Parallel;
            else if (s.Equals("strictparallel"))
                result = EBehaviorNodeType.ParallelAllTrue;
            else if (s.Equals("hybirdparallel"))
                result = EBehaviorNodeType.ParallelWeight;
            else if (s.Equals("decorator"))
                result = EBehaviorNodeType.Decorate;
            else if (s.Equals("cooldown"))
                result = EBehaviorNodeType.Cooldown;
            else if (s.Equals("condition"))
                result = EBehaviorNodeType.Condition;
            else if (s.Equals("action"))
                result = EBehaviorNodeType.Action;
            return result;
        }

        /// <summary>
        /// Parses a script of the form name(id, values...), looking the name up in the interface
        /// table. For example, f(7, 3.5, 'hi', r=2) with f registered gives the table's behaviorID,
        /// id 7, parmV [3.5, 2] and parmStr ["hi"]. Quoted items lose their first and last
        /// characters, key=value items keep only the value, and empty items are skipped. An
        /// unregistered name leaves the node's id, behaviorID and parameters unchanged.
        /// </summary>
        private void ComputeParms(ref BTNode node, string compile_script)
        {
            if (compile_script == null || compile_script == string.Empty)
                return;
            int iParamLen = 0;//自定义的参数个数
            string[] temp = compile_script.Split('(');
            if (temp != null && interfaceTable.ContainsKey(temp[0]))
            {//该脚本函数被登记过
                node.behaviorID = interfaceTable[temp[0]];
                iParamLen = paramTable[temp[0]];
                // The argument list runs up to the last closing parenthesis. A script without one,
                // or without an opening parenthesis, throws here, and Build catches it.
                int index = temp[1].LastIndexOf(")");
                string str = temp[1].Substring(0, index);
                string[] param = str.Split(',');
                if (param != null && param.Length > 0)
                {//除了第一个参数外其他都必须是数字型参数
                    node.id = int.Parse(param[0]);
                    int len_v = 0;
                    int len_s = 0;
                    // The first pass only counts, so both arrays can be sized exactly before the
                    // second pass fills them in the same order.
                    for (int i = 1; i < param.Length; i++)
                    {
                        param[i] = param[i].Trim();
                        if (param[i] == string.Empty)
                            continue;
                        if (param[i].Contains("'"))
                            len_s++;
                        else
                            len_v++;
                    }

                    node.parmV = new double[len_v];
                    node.parmStr = new string[len_s];
                    len_v = 0;
                    len_s = 0;

                    for (int i = 1; i < param.Length; i++)
                    {
                        if (param[i] == string.Empty)
                            continue;
                        if (param[i].Contains("="))
                        {
                            string[] temp_sub = param[i].Split('=');
                            if (temp_sub[1].Contains("'"))//计算字符串用''标记
                                node.parmStr[len_s++] = temp_sub[1].Substring(1, temp_sub[1].Length - 2);
                            else
                                node.parmV[len_v++] = Convert.ToDouble(temp_sub[1]);
                            temp_sub = null;
                        }
                        else
                        {
                            if (param[i].Contains("'"))
                                node.parmStr[len_s++] = param[i].Substring(1, (param[i].Length - 2));
                            else
                                node.parmV[len_v++] = Convert.ToDouble(param[i]);
                        }
                    }
                }
            }

            // When the parsed values outnumber the table's count, the last number is also taken as
            // cdTime. With a table count of 2 and values [3.5, 2, 5], cdTime becomes 5, and parmV
            // still holds all three values.
            if (iParamLen > 0)
            {
                int iTotalLen = 0;
                if (node.parmV != null)
                    iTotalLen += node.parmV.Length;
                if (node.parmStr != null)
                    iTotalLen += node.parmStr.Length;
                if (iParamLen < iTotalLen && node.parmV.Length > 0)
                {//当表中单独配置了一项CD，而解析器中存在参数扩充
                    node.cdTime = (float)node.parmV[node.parmV.Length - 1];//假设CD配置在最后一个参数中
                }
            }
        }
    }
}
